/*
 * Backs a Prism dialog that lists every StreamGeometry resource found in the application's merged
 * resource dictionaries, sorted by key. The list is shown through a text-filtered view. Picking an
 * entry shows its geometry and copies its name to the clipboard. CloseCommand raises RequestClose
 * with a null result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DrameNix.Common.Events;
using QuabeVia.Shell.BridgeChannel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace QuabeVia.Components.ErrorHandling
{
	public class PathDisplayerViewModel : BindableBase, IDialogAware {

		private ObservableCollection<StreamPair> _pathList;
		private List<StreamPair> _pathGeometry;
		private ICollectionView pathViews;
		private string _title;
		private string _selectedPath;
		private string _pathCoords;
		private string _pathSize;
		private string _filterText;

		public ObservableCollection<string> PathSizes;
		private ICommand _clipboardCommand;
		private string _name;
		private string _geometry;

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public string Geometry
		{
			get => _geometry;
			set => SetProperty(ref _geometry, value);
		}

		public PathDisplayerViewModel() {

			_pathGeometry = new List<StreamPair>();
			// Only Application.Current.Resources.MergedDictionaries and their nested merged
			// dictionaries are searched. Entries placed directly in Application.Resources are not.
			PathGeometry = LoopMergedDictionaries(Application.Current.Resources.MergedDictionaries).OrderBy(d => d.Name).ToList();
			PathList = new ObservableCollection<StreamPair>(PathGeometry);

			// Preselects the first entry, or null for both values when no geometry was found.
			Name = PathList.FirstOrDefault()?.Name;
			Geometry = PathList.FirstOrDefault()?.Geometry;

			// pathViews must be assigned before FilterText, because the FilterText setter
			// refreshes it. FilterText is set before the filter because the filter calls
			// ToLowerInvariant on it.
			pathViews = CollectionViewSource.GetDefaultView(PathList);
			FilterText = String.Empty;
			// Case-insensitive substring match, so "arr" keeps "ArrowLeft", and an empty
			// FilterText keeps everything.
			pathViews.Filter = o => ((StreamPair)o).Name.ToLowerInvariant().Contains(FilterText.ToLowerInvariant());
			ClipboardCommand = new DelegateCommand<string>(Selected);
			CloseCommand = new DelegateCommand<object>(CloseDialog);
			Title = "Path Viewer";

		}

		/// <summary>
		/// Looks up the first entry with exactly this name. If no entry matches, Geometry becomes
		/// null.
		/// </summary>
		private void Selected(string name) {
			Name = name;
			Geometry = PathList.FirstOrDefault(p => p.Name == name)?.Geometry;
			Clipboard.SetText(name);
		}

		public List<StreamPair> PathGeometry
		{
			get => _pathGeometry;
			set => SetProperty(ref _pathGeometry, value);
		}

		public ObservableCollection<StreamPair> PathList
		{
			get => _pathList;
			set => SetProperty(ref _pathList, value);
		}

		public ICommand ClipboardCommand
		{
			get => _clipboardCommand;
			set => SetProperty(ref _clipboardCommand, value);
		}

		public string PathSize
		{
			get => _pathSize;
			// Keeps only the last two characters, so "Size24" becomes "24". A value shorter than
			// two characters makes Substring throw.
			set => SetProperty(ref _pathSize, value.Substring(value.Length - 2));
		}

		public string PathCoords
		{
			get => _pathCoords;
			set => SetProperty(ref _pathCoords, value);
		}

		public string FilterText
		{
			get => _filterText;
			set
			{
				// Refreshes the view only when SetProperty reports an actual change.
				if (SetProperty(ref _filterText, value)) {
					pathViews.Refresh();
				}
			}
		}

		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		/// <summary>
		/// Lazy and depth-first: each dictionary yields its own geometries before those of its
		/// nested merged dictionaries. Keys are converted to strings.
		/// </summary>
		private IEnumerable<StreamPair> LoopMergedDictionaries(Collection<ResourceDictionary> dict)
		{
			foreach (var rd in dict) {

				foreach (
					DictionaryEntry j in rd
				) {
					if (j.Value is StreamGeometry) {
						yield return new StreamPair(j.Key.ToString(), j.Value.ToString());
					}
				}

				foreach (var nested in LoopMergedDictionaries(rd.MergedDictionaries)) {
					yield return nested;
				}
			}
		}

		/// <summary>
		/// Name and string form of one geometry resource.
		/// </summary>
		public class StreamPair : BindableBase
		{
			private string _name;
			private string _geometry;

			public string Name
			{
				get => _name;
				set => SetProperty(ref _name, value);
			}

			public string Geometry
			{
				get => _geometry;
				set => SetProperty(ref _geometry, value);
			}

			public StreamPair(string name, string geometry)
			{
				Name = name;
				Geometry = geometry;
			}
		}


		#region [Prism Stuff]

		public DelegateCommand<object> CloseCommand { get; }

		public event Action<IDialogResult> RequestClose;

		public virtual void RaiseRequestClose(IDialogResult dialogResult)
		{
			RequestClose?.Invoke(dialogResult);
		}

		public virtual bool CanCloseDialog()
		{
			return true;
		}

		public virtual void OnDialogClosed()
		{
		}

		public virtual void OnDialogOpened(IDialogParameters parameters)
		{
		}

		/// <summary>
		/// The button argument is ignored.
		/// </summary>
		private void CloseDialog(object button)
		{
			RequestClose?.Invoke(null);
		}
		#endregion
	}
}
