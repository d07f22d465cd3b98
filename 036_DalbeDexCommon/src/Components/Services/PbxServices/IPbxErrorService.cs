
namespace DalbeDex.Common.Components.Services.PbxServices
{
  /// <summary>
  /// Shows and clears errors in the call well.
  /// </summary>
  public interface IPbxErrorService
  {
    /// <summary>
    /// Show a message to the user in their call well
    /// </summary>
    /// <param name="message">The actual message to display</param>
    /// <param name="allowToast">Should the message be toasted when a call comes in</param>
    void ShowError(string message, bool allowToast = false, string buttonLabel = "");
    /// <summary>
    /// Message holds the text currently shown.
    /// </summary>
    void CloseError();
    string Message { get; }
    
  }
}
