/*
 * Opens a popup on every change of Notify and closes it again after two seconds. The popup's
 * IsOpen is bound to this behavior's own IsOpen. A background task sets that back to false once
 * the wait handle times out. A new notification signals the handle to end the running task at
 * once, waits for it, then starts a fresh wait.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Transcription
{
	[ExcludeFromCodeCoverage]
	public class PopupFadeOutBehavior : Behavior<Popup>, System.ComponentModel.INotifyPropertyChanged
	{
		private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
		/// <summary>
		/// Milliseconds, passed to WaitOne.
		/// </summary>
		static readonly int FadeOutTime = 2000;
		Task _fadeOutTask;

		public bool Notify
		{
			get { return (bool)GetValue(NotifyProperty); }
			set { SetValue(NotifyProperty, value); }
		}

		public static readonly DependencyProperty NotifyProperty = DependencyProperty.Register(
			"Notify", typeof(bool), typeof(PopupFadeOutBehavior), new PropertyMetadata(false, OnNotifyChanged));

		private bool _isOpen;

		public bool IsOpen
		{
			get => _isOpen;
			set
			{
				if (value == _isOpen)
					return;

				_isOpen = value;
				RaisePropertyChanged();
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		[JetBrains.Annotations.NotifyPropertyChangedInvocator]
		protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// With StaysOpen false, a click outside the popup closes it before the timer does.
			AssociatedObject.StaysOpen = false;
			AssociatedObject.SetBinding(Popup.IsOpenProperty, new Binding("IsOpen") { Source = this });
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			BindingOperations.ClearAllBindings(AssociatedObject);
		}

		void Notified()
		{
			if (AssociatedObject == null)
				return;

			StopFadeOut();
			StartFadeOut();
		}

		private static void OnNotifyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var behavior = obj as PopupFadeOutBehavior;

			// Any change of Notify, whether true to false or false to true, restarts the timer, so
			// the bound value only has to flip.
			behavior?.Notified();
		}

		void StartFadeOut()
		{
			IsOpen = true;
			var waitTime = FadeOutTime;

			_waitHandle.Reset();
			_fadeOutTask = Task.Factory.StartNew(() =>
			{
				_waitHandle.WaitOne(waitTime);
				IsOpen = false;
			});
		}

		void StopFadeOut()
		{
			if (_fadeOutTask != null)
			{
				_waitHandle.Set();
				// Waiting here ensures the old task has already set IsOpen to false before
				// StartFadeOut sets it true again.
				_fadeOutTask.Wait();
				_fadeOutTask.Dispose();
			}
		}
	}
}
