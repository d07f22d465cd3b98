/*
 * A button that copies TextToCopy to the clipboard on click and shows a copied state for three
 * seconds. TextIsCopied stays true and hit testing stays off during that time, so repeated clicks
 * are ignored until both reset.
 */
using JetBrains.Annotations;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DrameNix.Common.Controls.Copy;

public class CopyControl : Button, INotifyPropertyChanged
{
    public static readonly DependencyProperty TextToCopyProperty;
    public static readonly DependencyProperty TextIsCopiedProperty;

    static CopyControl()
    {
        TextToCopyProperty = DependencyProperty.Register(name: "TextToCopy",
            propertyType: typeof(string),
            ownerType: typeof(CopyControl),
            typeMetadata: new PropertyMetadata(defaultValue: null));

        TextIsCopiedProperty = DependencyProperty.Register(name: "TextIsCopied",
            propertyType: typeof(bool),
            ownerType: typeof(CopyControl),
            typeMetadata: new PropertyMetadata(defaultValue: false));
    }

    public string TextToCopy
    {
        get => (string)GetValue(dp: TextToCopyProperty);
        set => SetValue(dp: TextToCopyProperty, value: value);
    }

    public bool TextIsCopied
    {
        get => (bool)GetValue(dp: TextIsCopiedProperty);
        set => SetValue(dp: TextIsCopiedProperty, value: value);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    public CopyControl()
    {
        // The handler is attached in the constructor, so every instance copies on click without
        // further wiring.
        Click += CopyText;
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(sender: this, e: new PropertyChangedEventArgs(propertyName: propertyName));
    }

    /// <summary>
    /// The flags are set before copying so the copied look appears at once; a failed copy restores
    /// them without waiting.
    /// </summary>
    public async void CopyText(object sender, RoutedEventArgs e)
    {
        TextIsCopied = true;
        IsHitTestVisible = false;
        // Clipboard.SetText throws on a null TextToCopy or a clipboard held elsewhere; the
        // copied state and hit testing are then restored at once.
        try
        {
            Clipboard.SetText(text: TextToCopy);
        }
        catch (Exception ex) when (ex is ArgumentNullException || ex is ExternalException)
        {
            TextIsCopied = false;
            IsHitTestVisible = true;
            return;
        }
        // Keeps the copied state visible for three seconds, after which the button accepts clicks
        // again.
        await Task.Delay(millisecondsDelay: 3 * 1000);
        TextIsCopied = false;
        IsHitTestVisible = true;
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
