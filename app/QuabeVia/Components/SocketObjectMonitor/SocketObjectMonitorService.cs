/*
 * Keeps every socket object received live or imported from a log file in a master list, and
 * exposes a filtered, observable subset for the monitor window. Live objects are timestamped on
 * arrival and added on the dispatcher thread; while paused they reach only the master list.
 * SetFilter rebuilds the visible collection from the master list, and unpausing re-applies the
 * current filter so held-back items appear. Visible items are refreshed through the single
 * socket-object descriptor.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.SocketObjectMonitor;
using Prism.Commands;
using Prism.Mvvm;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DrameNix.Common.DispatcherProvider;

namespace QuabeVia.Components.SocketObjectMonitor
{
	public class SocketObjectMonitorService : BindableBase, ISocketObjectMonitorService
	{
		private readonly ISocketObjectMonitorView _monitorView;
		private readonly IDispatcherProvider _dispatcherProvider;
		private bool _isPaused = false;
		private SocketObjectMonitorView _window;
		private readonly IBindableReflectionObjectDecriptor _descriptor;
		private ICommand _updateDescriptorCommand;
		private ICommand _toggleDescriptorCommand;
		private ObservableCollection<IReflectionObject> _items;
		private ICommand _deleteAllCommand;
		private ICommand _importCommand;
		private IReflectionFunction _filter;
		/// <summary>
		/// Every received or imported object, kept regardless of pause or filter so the visible
		/// list can be rebuilt.
		/// </summary>
		private IList<IReflectionObject> _allItems;

		public SocketObjectMonitorService(ISocketObjectMonitorView monitorView, IDispatcherProvider dispatcherProvider)
		{
			_monitorView = monitorView;
			_dispatcherProvider = dispatcherProvider;
			this.Items = new ObservableCollection<IReflectionObject>();

			_allItems = new List<IReflectionObject>();
			_filter = ReflectionDefaultFunction.Instance;

			_descriptor = ReflectionObjectExtensions.GetSocketObjectDescriptor();
			this.Descriptors = new ObservableCollection<IBindableReflectionObjectDecriptor>(new[] { _descriptor });
			// Ignores the descriptor argument and refreshes every visible item through the single
			// descriptor.
			_updateDescriptorCommand = new DelegateCommand<IBindableReflectionObjectDecriptor>(d =>
			{
				foreach (var item in this.Items)
				{
					this._descriptor.RefreshDescription(item);
				}
			});
			_toggleDescriptorCommand = new DelegateCommand<object>(o =>
			{
				foreach (var descriptor in Descriptors)
				{
					descriptor.SetCheckStatus(bool.Parse(o.ToString()));
					foreach (var item in Items)
						this._descriptor.RefreshDescription(item);
				}
			});

			_deleteAllCommand = new DelegateCommand(this.DeleteAll);

			_importCommand = new DelegateCommand(() =>
			{
				OpenFileDialog dlg = new OpenFileDialog()
				{
					Multiselect = false,
					Filter = "Log files|*.log;*.txt|All files|*.*",
					FilterIndex = 0
				};

				// Pauses live updates, clears old items, then adds each read object with
				// ignorePause so imported entries show despite the pause.
				if (dlg.ShowDialog() == true)
				{
					IsPaused = true;

					this.DeleteAll();

					using (var soReader = new SocketObjectReader(dlg.FileName))
					{
						foreach (var so in soReader.ReadAll())
							this.AddSocketObject(so.SocketObject, so.Timestamp, true);
					}
				}
			});
		}

		public bool IsEnabled { get; set; }

		public void DeleteAll()
		{
			_allItems.Clear();
			this.Items.Clear();
		}

		public void ReceivingSocketObject(SocketObject so)
		{
			// Stamped at arrival, before the add is queued to the dispatcher.
			var timestamp = DateTime.Now;
			_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
			{
				this.AddSocketObject(so, timestamp);
			}));
		}

		public void TryOpen()
		{
			if (_window == null)
			{
				// The window is created once from the injected view; later calls only make it
				// visible and focus it.
				_window = (SocketObjectMonitorView)_monitorView;
				_window.ViewModel.Init(this);
				_window.Show();
			}
			else
			{
				_window.Visibility = Visibility.Visible;
				_window.Focus();
			}
			this.IsEnabled = true;
		}

		/// <summary>
		/// Always records in the master list; shows the object only when not paused or ignorePause
		/// is set, and when no filter exists or the object passes it.
		/// </summary>
		private void AddSocketObject(SocketObject so, DateTime timestamp, bool ignorePause = false)
		{
			var ro = so.Convert(timestamp);

			_allItems.Add(ro);
			if (!this.IsPaused || ignorePause)
			{
				if (_filter == null || _filter.Execute(ro))
				{
					this.Items.Add(ro);
					_descriptor.RefreshDescription(ro);
				}
			}
		}

		public ObservableCollection<IReflectionObject> Items { get { return _items; } set { SetProperty(ref _items, value); } }

		/// <summary>
		/// A null filter leaves Items unchanged; otherwise Items is replaced by a new collection
		/// filtered from the master list.
		/// </summary>
		public void SetFilter(IReflectionFunction filter)
		{
			_filter = filter;
			if (_filter != null)
			{
				var filteredItems = from i in _allItems
					where _filter.Execute(i)
					select i;

				this.Items = new ObservableCollection<IReflectionObject>(filteredItems);
				foreach (var item in this.Items)
				{
					_descriptor.RefreshDescription(item);
				}
			}
		}

		public bool IsPaused
		{
			get { return _isPaused; }
			set
			{
				// Only the change to false re-applies the filter, so items that arrived while
				// paused become visible.
				if (SetProperty(ref _isPaused, value) && value == false)
				{
					this.SetFilter(_filter);
				}
			}
		}

		public ObservableCollection<IBindableReflectionObjectDecriptor> Descriptors { get; set; }
		public ICommand UpdateDescriptorCommand { get { return _updateDescriptorCommand; } }
		public ICommand ToggleDescriptorCommand { get { return _toggleDescriptorCommand; } }
		public ICommand DeleteAllCommand { get { return _deleteAllCommand; } }
		public ICommand ImportCommand { get { return _importCommand; } }
	}
}
