/*
 * View model for the transcription view. It passes the service's commands through, filters the
 * service's items by label text when searching, and closes the flyout by clearing the service's
 * open flag.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.Transcription
{
	public class TranscriptionViewModel : BindableBase, ITranscriptionViewModel
	{
		ICollectionView _sourceView;

		public TranscriptionViewModel(ITranscriptionService transcriptionService)
		{
			TranscriptionService = transcriptionService;
			// Submitting and clearing are the service's own commands, handed on to the view.
			SubmitCommand = TranscriptionService.SubmitCommand;
			SearchCommand = new DelegateCommand<string>(OnSearch);
			ClearAllCommand = TranscriptionService.ClearAllCommand;
			CloseFlyoutCommand = new DelegateCommand(op);
		}

		void OnSearch(string obj)
		{
			// The default view is fetched on the first search and kept. Because it is the shared
			// default view of Items, the filter affects every control bound to that collection.
			if (_sourceView == null)
				_sourceView = CollectionViewSource.GetDefaultView(TranscriptionService.Items);

			if (string.IsNullOrEmpty(obj))
			{
				_sourceView.Filter = null;
				return;
			}
			
			// Case-insensitive substring match, so searching "urg" keeps an item labelled
			// "Urgent".
			_sourceView.Filter = o => o is TranscriptionItem x && x.Labels.ToLowerInvariant().Contains(obj.ToLowerInvariant());
		}

		public ITranscriptionService TranscriptionService { get; }
		public ICommand SubmitCommand { get; }
		public ICommand SearchCommand { get; }
		public ICommand ClearAllCommand { get; }
		public ICommand CloseFlyoutCommand { get; }

		private void op()
		{
			TranscriptionService.IsTranscriptionOpen = false;
		}
	}
}
