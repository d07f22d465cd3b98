/*
 * Backs a dialog that lists every StreamGeometry in the application's resource dictionaries,
 * sorted by key. The dictionaries are searched recursively through their merged dictionaries. A
 * case-insensitive substring filter on the list's default view follows FilterText. Picking an
 * entry shows its name and geometry and copies the name to the clipboard.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DrameNix.Common.Components;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace QuabeVia.Components.ErrorHandling
{
	public class PathDisplayerViewModel : BindableBase, IDialogAware
	{
		/// <summary>
		/// Name holds the resource key as text, and Geometry holds the geometry's string form.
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
				Name     = name;
				Geometry = geometry;
			}
		}

		private ObservableCollection<StreamPair> _pathList;
		private List<StreamPair> _pathGeometry;
		private ICollectionView pathViews;
		
		private string           _title;
		private string _selectedPath;
		private string           _pathCoords;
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
			// Semicolons become spaces and commas become points when the value is read. For
			// example, "M0;0 L1,5" reads back as "M0 0 L1.5".
			get => _geometry.Replace(';', ' ').Replace(',', '.');
			set => SetProperty(ref _geometry, value);
		}
		public DelegateCommand<object> CloseCommand { get; }


		public PathDisplayerViewModel()
		{
			_pathGeometry = new List<StreamPair>();

			PathGeometry = GetGeometries(Application.Current.Resources.MergedDictionaries).OrderBy(d => d.Name).ToList();

			PathList = new ObservableCollection<StreamPair>(PathGeometry);

			Name     = PathList.FirstOrDefault()?.Name;
			Geometry = PathList.FirstOrDefault()?.Geometry;

			// The view must exist before FilterText is set, because that setter refreshes it.
			pathViews = CollectionViewSource.GetDefaultView(PathList);

			// FilterText is made non-null before the filter is installed, because the filter calls
			// ToLowerInvariant on it. For example, "arr" then keeps a key such as "IconArrowLeft".
			FilterText = string.Empty;
			pathViews.Filter = o => ((StreamPair) o).Name.ToLowerInvariant().Contains(FilterText.ToLowerInvariant());

			ClipboardCommand = new DelegateCommand<string>(Selected);


			CloseCommand = new DelegateCommand<object>(CloseDialog);
			Title = "Path Viewer";
		}

		private void Selected(string name)
		{

			Name     = name;
			// The lookup uses the exact name, and the first match wins when keys repeat. A name
			// that is not found leaves Geometry null.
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
			// Only the last two characters are stored; for example, "Size24" stores "24".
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
				if (SetProperty(ref _filterText, value))
				{
					pathViews.Refresh();
				}
			}
		}

		private static IEnumerable<StreamPair> GetGeometries(Collection<ResourceDictionary> resourceDictionaryCollection)
		{
			foreach(ResourceDictionary resourceDictionary in resourceDictionaryCollection)
			{
				foreach (DictionaryEntry d in resourceDictionary)
				{
					if (d.Value is StreamGeometry geometry)
					{
						// A dictionary's own entries are yielded before those of its merged
						// dictionaries, and the caller's sort then reorders them. Keys that appear
						// in several dictionaries all show up.
						yield return new StreamPair(d.Key.ToString(), geometry.ToString());
					}
				}

				foreach (var pair in GetGeometries(resourceDictionary.MergedDictionaries))
				{
					if(pair != null)
					yield return pair;
				}
			}
		}
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value);
		}

		public event System.Action<IDialogResult> RequestClose;

		public virtual void RaiseRequestClose(IDialogResult dialogResult)
		{
			RequestClose?.Invoke(dialogResult);
		}

		public virtual bool CanCloseDialog() => true;

		public virtual void OnDialogClosed() { }

		public virtual void OnDialogOpened(IDialogParameters parameters) { }


		private void CloseDialog(object button)
		{
			// Raises RequestClose with a null result, whereas RaiseRequestClose passes on the
			// result it is given.
			RequestClose?.Invoke(null);
		}
	}
}
