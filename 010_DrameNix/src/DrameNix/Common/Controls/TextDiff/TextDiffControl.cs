/*
 * Shows how EditedText differs from OriginalText inside a templated RichTextBox. RunDiff gets the
 * diffs from DiffMatchPatch and builds FullText, which is the edited text or, in InsertAndDelete
 * mode, the edited text with the deleted pieces put back. It then rewrites the document through
 * CleanUp, maps each diff to a TextRange with GetPointerAtCharOffset, and marks insertions with a
 * red background and deletions with a strikethrough. RunDiff runs when DiffMode changes or when
 * editing ends, while a change of OriginalText only resets the view to the plain original.
 * Document work needs OnApplyTemplate to have found both template parts first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;

namespace DrameNix.Common.Controls.TextDiff
{
  [TemplatePart(Name = PART_RTB, Type = typeof(RichTextBox))]
  [TemplatePart(Name = PART_EDITOR, Type = typeof(TextBox))]
  public class TextDiffControl : Control, INotifyPropertyChanged
  {
    private const string PART_RTB = "PART_RichTextBox";

    private const string PART_EDITOR = "PART_Editor";

    private static readonly SolidColorBrush HighlightBrush = new SolidColorBrush(Colors.Red) {Opacity = 0.6};

    private readonly DiffMatchPatch.DiffMatchPatch _diffRunner;

    private bool _isHighlightDeleteAndInsert;

    private bool _isHighlightInsertOnly;

    private bool _isNoHighlight;

    private FlowDocument _document;

    private TextBox _editor;

    /// <summary>
    /// Holds the text last written into the document. It is a plain property, so changes are
    /// announced through PropertyChanged.
    /// </summary>
    private string _fullText;

    private RichTextBox _richTextBox;

    public static readonly DependencyProperty OriginalTextProperty = DependencyProperty.Register("OriginalText",
      typeof(string),
      typeof(TextDiffControl),
      new PropertyMetadata(string.Empty, OnOriginalTextChanged));

    public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit",
      typeof(bool),
      typeof(TextDiffControl),
      new PropertyMetadata(false));

    /// <summary>
    /// Binds two-way by default, so a plain binding writes changes back to its source.
    /// </summary>
    public static readonly DependencyProperty EditedTextProperty = DependencyProperty.Register("EditedText",
      typeof(string),
      typeof(TextDiffControl),
      new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    /// <summary>
    /// Double-click turns this on and Return in the editor turns it off, and turning it off reruns
    /// the diff.
    /// </summary>
    public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing",
      typeof(bool),
      typeof(TextDiffControl),
      new PropertyMetadata(false, OnIsEditingChanged));

    public static readonly DependencyProperty DiffModeProperty = DependencyProperty.Register("DiffMode",
      typeof(DiffMode),
      typeof(TextDiffControl),
      new PropertyMetadata(DiffMode.Insert, OnDiffModeChanged));

    public bool AllowEdit
    {
      get => (bool) GetValue(AllowEditProperty);
      set => SetValue(AllowEditProperty, value);
    }

    public DiffMode DiffMode
    {
      get => (DiffMode) GetValue(DiffModeProperty);
      set => SetValue(DiffModeProperty, value);
    }

    public bool IsEditing
    {
      get => (bool) GetValue(IsEditingProperty);
      set => SetValue(IsEditingProperty, value);
    }

    public string EditedText
    {
      get => (string) GetValue(EditedTextProperty);
      set
      {
        SetValue(EditedTextProperty, value);
      }
    }

    public string OriginalText
    {
      get => (string) GetValue(OriginalTextProperty);
      set
      {
        SetValue(OriginalTextProperty, value);
      }
    }

    public string FullText
    {
      get => _fullText;
      set
      {
        if (value == _fullText)
        {
          return;
        }
        _fullText = value;
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// These three flags act as a radio group. Setting one to true clears the other two and sets
    /// DiffMode, which reruns the diff. Setting one to false only clears that flag and leaves
    /// DiffMode as it was.
    /// </summary>
    public bool IsNoHighlight
    {
      get => _isNoHighlight;
      set
      {
        if (value == _isNoHighlight)
        {
          return;
        }
        _isNoHighlight = value;
        RaisePropertyChanged();

        if (value)
        {
          // Clearing the others re-enters their setters with false, and those stop after raising
          // their own change, so the calls go no deeper.
          IsHighlightDeleteAndInsert = false;
          IsHighlightInsertOnly = false;

          DiffMode = DiffMode.NoDiff;
        }
      }
    }

    public bool IsHighlightInsertOnly
    {
      get => _isHighlightInsertOnly;
      set
      {
        if (value == _isHighlightInsertOnly)
        {
          return;
        }
        _isHighlightInsertOnly = value;
        RaisePropertyChanged();

        if (value)
        {
          IsHighlightDeleteAndInsert = false;
          IsNoHighlight = false;

          DiffMode = DiffMode.Insert;
        }
      }
    }

    public bool IsHighlightDeleteAndInsert
    {
      get => _isHighlightDeleteAndInsert;
      set
      {
        if (value == _isHighlightDeleteAndInsert)
        {
          return;
        }
        _isHighlightDeleteAndInsert = value;
        RaisePropertyChanged();

        if (value)
        {
          IsNoHighlight = false;
          IsHighlightInsertOnly = false;

          DiffMode = DiffMode.InsertAndDelete;
        }
      }
    }

    public TextDiffControl()
    {
      _diffRunner = new DiffMatchPatch.DiffMatchPatch();

      // DiffMode already defaults to Insert, so the value does not change, OnDiffModeChanged does
      // not fire and no diff runs before a template exists.
      IsHighlightInsertOnly = true;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _richTextBox = Template.FindName(PART_RTB, this) as RichTextBox;
      _document = _richTextBox.Document;

      _editor = Template.FindName(PART_EDITOR, this) as TextBox;
      _editor.PreviewKeyDown += EditorOnPreviewKeyDown;

      _richTextBox.MouseDoubleClick += RichTextBoxOnMouseDoubleClick;

      // required to get text decoration working when no default initialisation is done
      CleanUp(OriginalText ?? string.Empty);
    }

    /// <summary>
    /// Replaces the whole document content with the given text and makes its background
    /// transparent, which wipes earlier highlights. Every diff pass starts from here.
    /// </summary>
    private void CleanUp(string text)
    {
      if (_document == null) return;

      var range = new TextRange(_document.ContentStart, _document.ContentEnd);

      // clean abck ground color
      range.Text = text; // this also removes the backgrounds

      range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);

    }

    private void EditorOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
    {
      if (keyEventArgs.Key == Key.Return)
      {
        IsEditing = false;
      }
    }

    private static void OnDiffModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as TextDiffControl)?.RunDiff();
    }

    private static void OnIsEditingChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      var diffControl = obj as TextDiffControl;
      if (!(bool) args.NewValue)
      {
        diffControl?.RunDiff();
        return;
      }

      // Focusing is queued on the dispatcher rather than done inside the property callback, so it
      // runs after the current change has been processed.
      diffControl?.Dispatcher.BeginInvoke(new Action(() =>
      {
        diffControl._editor?.Focus();
      }));
    }

    private static void OnOriginalTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      (obj as TextDiffControl)?.UpdateOriginalText(args.NewValue as string);
    }

    private void RichTextBoxOnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
      if (AllowEdit)
      {
        IsEditing = true;
      }
    }

    private void RunDiff()
    {
      var diffs = _diffRunner.DiffMain(OriginalText, EditedText, true);
      var offset = 0;

      // Worked example, if the diffs for original "abc" and edited "axc" are Equal a, Delete b,
      // Insert x, Equal c: offset moves past every piece, b goes in at 1 to give "abxc", and
      // offset ends at 4.
      if (DiffMode == DiffMode.InsertAndDelete)
      {
        var modifiedText = EditedText;

        foreach (var diff in diffs)
        {
          if (diff.Operation.IsDelete)
          {
            modifiedText = modifiedText.Insert(offset, diff.Text);
          }

          // Advances on every operation, so offset is a position in the merged text, where deleted
          // and inserted pieces both appear.
          offset += diff.Text.Length;
        }

        FullText = modifiedText;
        offset = 0;
      }
      else
        {
          FullText = EditedText;
      }

      CleanUp(FullText);

      // With nothing changed or highlighting off, the plain text written by CleanUp is the final
      // view.
      if (OriginalText == EditedText
          || DiffMode == DiffMode.NoDiff)
      {
        return;
      }

      var curPoint = _richTextBox?.Document.ContentStart;

      var markers = new List<Modification>();

      while (curPoint != null)
      {
        // Offsets count FullText characters from the first text position and are mapped across
        // runs and line breaks, so the diffs are walked once.
        if (curPoint.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
        {
          // In Insert mode, delete pieces match neither branch and do not advance offset, because
          // FullText is then the edited text, which lacks them. In InsertAndDelete mode they
          // advance it like every other piece.
          foreach (var diff in diffs)
          {
            if (diff.Operation.IsEqual)
            {
              offset += diff.Text.Length;
            }
            else
            {
              if (diff.Operation.IsDelete
                  && DiffMode == DiffMode.InsertAndDelete)
              {
                var tpStart = GetPointerAtCharOffset(curPoint, offset);
                var tpEnd = GetPointerAtCharOffset(curPoint, offset + diff.Text.Length);

                var range = new TextRange(tpStart, tpEnd);

                markers.Add(new Modification(false, range));

                offset += diff.Text.Length;

              }
              else if (diff.Operation.IsInsert)
              {
                var tpStart = GetPointerAtCharOffset(curPoint, offset);
                var tpEnd = GetPointerAtCharOffset(curPoint, offset + diff.Text.Length);

                var range = new TextRange(tpStart, tpEnd);

                markers.Add(new Modification(true, range));

                offset += diff.Text.Length;
              }
            }
          }

          // Every diff was mapped from the first text position, so the scan stops here.
          break;
        }

        curPoint = curPoint.GetNextContextPosition(LogicalDirection.Forward);
      }

      // Formatting is applied only after all ranges are mapped, so GetPointerAtCharOffset walks
      // the runs exactly as CleanUp left them.
      foreach (var marker in markers)
      {
        if(marker.IsAdd) { 
          marker.Range.ApplyPropertyValue(TextElement.BackgroundProperty, HighlightBrush);
        } else { 

          // Copies the range's current decorations and adds strikethrough, so decorations already
          // there are kept.
          var originalTextModifiers = new TextDecorationCollection(marker.Range.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection);
          originalTextModifiers.Add(TextDecorations.Strikethrough);

          marker.Range.ApplyPropertyValue(Inline.TextDecorationsProperty, originalTextModifiers);
        }
      }
    }

    /// <summary>
    /// Maps a character offset in FullText to a document position by walking the text runs from
    /// start. CR and LF characters in FullText have no characters in the runs, so they are skipped
    /// before each run. Example: for "ab\r\ncd" and offset 5, run "ab" leaves index at 2, the next
    /// run skips to 4, and 5 lands 1 into "cd", just before d. Past the last run it returns the end
    /// of the last run seen, or start if there was none.
    /// </summary>
    private TextPointer GetPointerAtCharOffset(TextPointer start, int charOffset)
    {
      var text = FullText ?? string.Empty;
      var index = 0;
      var pointer = start;
      var last = start;
      while (pointer != null)
      {
        if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
        {
          while (index < charOffset && index < text.Length && (text[index] == '\r' || text[index] == '\n'))
          {
            index++;
          }

          var runLength = pointer.GetTextRunLength(LogicalDirection.Forward);
          // The <= lets an offset equal to a run's end map to that run's last position, which is
          // how range ends are found.
          if (charOffset <= index + runLength)
          {
            return pointer.GetPositionAtOffset(charOffset - index);
          }

          index += runLength;
          last = pointer.GetPositionAtOffset(runLength);
        }

        pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
      }

      return last;
    }

    /// <summary>
    /// Shows the new original text without highlights and makes it FullText. No diff runs here.
    /// </summary>
    private void UpdateOriginalText(string newOriginalText)
    {
      if (newOriginalText == null)
      {
        newOriginalText = string.Empty;
      }

      FullText = newOriginalText;

      CleanUp(OriginalText);
    }
  }
}
