/*
 * Hosts the transcription panel's XAML and, when given a view model, makes it the data context for
 * the panel's bindings.
 */
namespace QuabeVia.Components.Transcription;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

[ExcludeFromCodeCoverage]
public partial class TranscriptionView : UserControl
{
    public TranscriptionView()
    {
        this.InitializeComponent();
    }

    public TranscriptionView(ITranscriptionViewModel transcriptionViewModel) : this()
    {
        this.DataContext = transcriptionViewModel;
    }
}
