/*
 * Provides opening and writing for CloudHub devices reached over local USB. OpenAsync retries
 * until it succeeds or is cancelled, and each pass tries a WinUSB bulk transport and then a HID
 * transport. The transport being tried is published in UsbDevice before it opens, so derived
 * classes' Init can subscribe to its events. Open errors are collected into LastOpenWin32Error and
 * LastOpenErrorMessage. Writes restart an expired keep-alive, split the data into packet-sized
 * fragments and stop if the transport changes mid-send.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using C9UsbLibrary;
using C9UsbLibrary.Events;

namespace C9CloudHub.Device
{
	public abstract class CloudHubLocalDeviceBase : CloudHubDeviceBase
	{
		/// <summary>
		/// Set by SetUpgradeAwaiter and cleared by Close. Derived devices invoke it for bootloader
		/// packets, so it is null whenever no upgrade is listening.
		/// </summary>
		protected Action<ICloudHubDevice, DataReceivedUsbPacket> UpgradeAwaiter;
		protected abstract void Init();
		protected abstract void OnDataReceived(object sender, DataReceivedArgs args);

		protected CloudHubLocalDeviceBase(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory)
			: base(logService, controller, device, taskFactory)
		{
		}

		public virtual void SetUpgradeAwaiter(Action<ICloudHubDevice, DataReceivedUsbPacket> upgradeAwaiter)
		{
			UpgradeAwaiter = upgradeAwaiter;
		}

		/// <summary>
		/// Local opens are allowed 12 seconds and version checks 5 seconds, against 32 and 8 for
		/// the RPC devices.
		/// </summary>
		public override int OpenTimeoutSeconds => 12;
		public override int VersionCheckTimeoutSeconds => 5;
		/// <summary>
		/// Reports Unknown when no transport is held, as after Close or a failed open.
		/// </summary>
		public UsbTransportKind ActiveTransportKind => UsbDevice?.Kind ?? UsbTransportKind.Unknown;

		// Open is driven by the single retry loop: every iteration tries BulkPipe first and, if that
		// yields no device, immediately tries HID in the same iteration.
		public override async Task OpenAsync(CancellationTokenSource cts)
		{
			_logService.Info($"Cloudhub device open start. Creating USB connection handle with ProductID={ProductId}, VendorId={VendorId}.");
			// Clears errors from a previous open so that the values reported afterwards come only
			// from this attempt.
			LastOpenWin32Error = null;
			LastOpenErrorMessage = null;

			var result = false;
			IUsbPacketTransport openedTransport = null;
			var retryCount = 0;

			while (!IsCancellationRequested(cts))
			{
				var bulkTransport = new WinUsbBulkPacketTransport(_logService, VendorId, ProductId);
				if (await TryOpenTransport(bulkTransport))
				{
					openedTransport = bulkTransport;
					result = true;
					break;
				}

				RecordOpenFailure(bulkTransport);
				bulkTransport.Dispose();

				var hidTransport = new UsbHidPacketTransport(_logService, VendorId, ProductId);
				if (await TryOpenTransport(hidTransport))
				{
					openedTransport = hidTransport;
					result = true;
					break;
				}

				RecordOpenFailure(hidTransport);
				hidTransport.Dispose();

				// A null token source is never seen as cancelled, so without one this break limits
				// the open to a single bulk-then-HID pass.
				if (cts == null)
				{
					break;
				}

				try
				{
					// The first failed pass retries at once. Later passes wait 1000 ms plus 100 ms
					// per retry, for example 1200 ms on retry 2 and 1300 ms on retry 3.
					// Cancellation or a disposed source during the wait ends the loop.
					retryCount++;
					if (retryCount > 1)
					{
						await _taskFactory.Delay(TimeSpan.FromMilliseconds(1000 + (retryCount * 100)), cts.Token);
					}
				}
				catch (OperationCanceledException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
			}

			var transport = UsbDevice;
			// Success also requires that UsbDevice is still the transport that opened, because a
			// removal or Close in the meantime may have replaced or cleared it.
			IsConnected = result && ReferenceEquals(transport, openedTransport);
			if (IsConnected)
			{
				LastOpenWin32Error = null;
				LastOpenErrorMessage = null;
			}

			if (!IsConnected)
			{
				// On failure, any transport still held is disposed so no handle or event wiring is
				// left behind.
				DisposeCurrentTransport();
				var lastErrorSuffix = LastOpenWin32Error.HasValue
					? $" LastWin32Error={LastOpenWin32Error.Value}."
					: string.Empty;
				_logService.Info($"Cloudhub device: Cannot open device ProductID={ProductId}, VendorId={VendorId}.{lastErrorSuffix}");
			}
			else
			{
				_logService.Info($"Cloudhub device open finished. ProductID={ProductId}, VendorId={VendorId}, " +
				                 $"Transport={transport.Kind}, Description={transport.Description}.");
			}
		}

		public override void SendToDevice(byte[] data)
		{
			SendToDevice(data, false);
		}

		public bool TrySendToDevice(byte[] data)
		{
			return SendToDevice(data, false);
		}

		public bool QueueToDevice(byte[] data)
		{
			return SendToDevice(data, true);
		}

		private bool SendToDevice(byte[] data, bool queueWrites)
		{
			var transport = UsbDevice;
			// Returns false when disconnected, when there is no transport, or when the packet
			// length is zero or negative, because fragmenting needs a positive size.
			if (!IsConnected || transport == null || transport.PacketLength <= 0)
			{
				return false;
			}

			// An expired keep-alive is restarted, with a full redraw by the current mode, before
			// the data goes out.
			if (_controller.CloudHubService.KeepAliveExpired())
			{
				_controller.CloudHubService.KeepAliveRunning = false;
				_logService.Warn("Keep alive timed out, refreshing cloudhub screen and turning on keep alive again");

				_controller.CloudHubService.ModeFactory.CurrentMode?.RefreshAll(_controller.CloudHubService);
				_controller.CloudHubService.ToggleKeepAlive(true);
			}

			var success = true;
			IList<byte[]> fragments;
			try
			{
				// Fragments are sized from the transport's packet length and its report-ID flag. A
				// framing exception is logged and reported as false.
				fragments = UsbPacketFramer.CreateFragments(data, transport.PacketLength, transport.HasReportIdPrefix);
			}
			catch (Exception ex)
			{
				_logService.Error(ex, $"CloudHub packet fragmentation failed. Device={Device}, Transport={transport.Kind}.");
				return false;
			}

			foreach (var fragment in fragments)
			{
				// Stops if the transport was swapped or cleared mid-send. Otherwise later
				// fragments are still sent after one fails, because &= evaluates each call, and
				// the result is false if any fragment failed.
				if (!ReferenceEquals(UsbDevice, transport))
				{
					success = false;
					break;
				}

				if (queueWrites)
				{
					success &= transport.BeginSendData(fragment);
				}
				else
				{
					success &= transport.TrySendData(fragment);
				}
			}

			return success;
		}

		private async Task<bool> TryOpenTransport(IUsbPacketTransport transport)
		{
			try
			{
				// Publishing the transport before opening lets Init subscribe to its events and
				// lets a removal during the open clear it. The ReferenceEquals check below detects
				// that case.
				UsbDevice = transport;
				Init();
				var opened = await transport.OpenAsync(Handle);
				if (opened && ReferenceEquals(UsbDevice, transport))
				{
					return true;
				}

				if (opened)
				{
					_logService.Info($"CloudHub {transport.Kind} transport opened but was removed before open completed. " +
					                 $"ProductID={ProductId}, VendorId={VendorId}.");
				}
			}
			catch (Exception ex)
			{
				LastOpenErrorMessage = ex.Message;
				_logService.Error(ex, $"Failed to open CloudHub {transport.Kind} transport");
			}
			finally
			{
				if (!transport.DeviceFound && !transport.LastOpenWin32Error.HasValue && string.IsNullOrWhiteSpace(transport.LastOpenErrorMessage))
				{
					_logService.Trace($"CloudHub {transport.Kind} transport not present. ProductID={ProductId}, VendorId={VendorId}.");
				}
			}

			// Clears UsbDevice only if it is still this transport. Disposing the transport is left
			// to the caller.
			if (ReferenceEquals(UsbDevice, transport))
			{
				UsbDevice = null;
			}

			return false;
		}

		private void RecordOpenFailure(IUsbPacketTransport transport)
		{
			if (transport == null)
			{
				return;
			}

			// A Win32 code overwrites any earlier error. A plain message is kept only when no
			// Win32 code is recorded, so a HID message cannot replace a bulk Win32 error from the
			// same pass.
			if (transport.LastOpenWin32Error.HasValue)
			{
				LastOpenWin32Error = transport.LastOpenWin32Error;
				LastOpenErrorMessage = transport.LastOpenErrorMessage;
				return;
			}

			if (!string.IsNullOrWhiteSpace(transport.LastOpenErrorMessage) &&
			    !LastOpenWin32Error.HasValue)
			{
				LastOpenErrorMessage = transport.LastOpenErrorMessage;
			}
		}

		private void DisposeCurrentTransport()
		{
			try
			{
				UsbDevice?.Dispose();
			}
			catch (Exception ex)
			{
				_logService.Debug($"Ignoring CloudHub transport dispose error. Device={Device}, message={ex.Message}");
			}
			finally
			{
				UsbDevice = null;
			}
		}

		private static bool IsCancellationRequested(CancellationTokenSource cts)
		{
			if (cts == null)
			{
				return false;
			}

			try
			{
				return cts.IsCancellationRequested;
			}
			catch (ObjectDisposedException)
			{
				// A disposed token source counts as cancelled, which ends the open loop.
				return true;
			}
		}

		public override void Close()
		{
			// Only the awaiter is cleared here. Derived Close methods call this first and then
			// release their own transport.
			UpgradeAwaiter = null;
		}
	}
}
