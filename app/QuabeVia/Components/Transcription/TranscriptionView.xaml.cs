/*
 * View whose model-taking constructor builds the XAML, then sets the view model as its data
 * context.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Transcription
{
	[ExcludeFromCodeCoverage]
	public partial class TranscriptionView
	{
		public TranscriptionView()
		{
			InitializeComponent();
		}

		public TranscriptionView(ITranscriptionViewModel transcriptionViewModel) : this()
		{
			DataContext = transcriptionViewModel;
		}
	}
}
