/*
 * Writes a plain-text snapshot of the machine's operating system and hardware to a report file
 * under the local application data folder. The constructor fixes the file path and an ordered list
 * of WmiFilter entries. LogSystemInfo walks that list on a task from the injected factory. For
 * each entry it runs a select-all WMI query on the class key, writes a header and Name:Value lines
 * for the properties that pass the filter, and then appends any pairs the entry's Func returns.
 * Only the monitor entry has a Func, WriteScalingFactor, which reads per-screen resolution and DPI
 * through gdi32 GetDeviceCaps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DrameNix.Common.Concurrency;
using JetBrains.Annotations;

namespace DrameNix.Common.ErrorHandling
{
  /// <summary>
  /// One WMI class to report; an empty or null PropertyFilter writes every property, and Func adds
  /// extra key/value pairs after the query.
  /// </summary>
  [UsedImplicitly]
  public class WmiFilter
  {
    public string Key { get; set; }
    public List<string> PropertyFilter { get; set; }
    public Func<Dictionary<string, string>> Func { get; set; }
  }

  public class SystemInfoLoggerService : ISystemInfoLoggerService
  {
    private readonly ITaskFactory _taskFactory;
    /// <summary>
    /// List order is the order of the sections in the report.
    /// </summary>
    private readonly List<WmiFilter> _scanners;
    /// <summary>
    /// The folder must already exist, because File.CreateText creates the file but not its
    /// directory.
    /// </summary>
    private readonly string _systemInfoFile;

    /// <summary>
    /// GetDeviceCaps index values passed to gdi32.
    /// </summary>
    private enum DeviceCap
    {
      Vertres = 10,
      Desktopvertres = 117,
      Logpixelsx = 88,
      ScalingfactorX = 114,
      Horzres = 8,
      Desktophorzres = 118
    }

    /// <summary>
    /// CreateDC returns a device context handle for the named display, and GetDeviceCaps reads one
    /// DeviceCap value from that handle.
    /// </summary>
    [DllImport("gdi32.dll")]
    private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

    public SystemInfoLoggerService(ITaskFactory taskFactory)
    {
      _taskFactory = taskFactory;
      _systemInfoFile = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
        , "Dalmemex_Technologies\\QuabeVia\\other"
        , "SystemInfo.log");

      // The display configuration entry has no PropertyFilter, so all of its properties are
      // written. Func is set only on the monitor entry, so the screen pairs follow the monitor
      // instances in that section.
      _scanners = new List<WmiFilter>
      {
        new WmiFilter
        {
          // Keys go straight into the WQL text, so each must be a valid WMI class name.
          Key = "Win32_OperatingSystem",
          PropertyFilter = new List<string>
          {
            "Caption",
            "CurrentTimeZone",
            "FreePhysicalMemory",
            "FreeSpaceInPagingFiles",
            "FreeVirtualMemory",
            "OSArchitecture",
            "TotalVirtualMemorySize",
            "TotalVisibleMemorySize",
            "Version"
          }
        },
        new WmiFilter
        {
          Key = "Win32_DisplayConfiguration"
        },
        new WmiFilter
        {
          Key = "Win32_DesktopMonitor",
          PropertyFilter = new List<string>
          {
            "MonitorManufacturer",
            "PixelsPerXLogicalInch",
            "PixelsPerYLogicalInch",
            "ScreenHeight",
            "ScreenWidth",
            "Status"
          },
          Func = WriteScalingFactor
        },
        new WmiFilter
        {
          Key = "Win32_PnPEntity",
          PropertyFilter = new List<string>
          {
            "Caption",
            "ClassGuid",
            "Description",
            "Manufacturer",
            "Status",
            "Present"
          }
        },
        new WmiFilter
        {
          Key = "Win32_Processor",
          PropertyFilter = new List<string>
          {
            "Caption",
            "Name",
            "NumberOfCores",
            "NumberOfEnabledCore",
            "NumberOfLogicalProcessors",
            "PowerManagementSupported",
            "ThreadCount"
          }
        },
        new WmiFilter
        {
          Key = "Win32_PhysicalMemory",
          PropertyFilter = new List<string>
          {
            "DeviceLocator",
            "PartNumber",
            "Speed",
            "Capacity"
          }
        },
        new WmiFilter
        {
          Key = "Win32_NetworkAdapter",
          PropertyFilter = new List<string>
          {
            "Caption",
            "MACAddress",
            "Manufacturer",
            "Name",
            "NetConnectionID",
            "NetEnabled",
            "Speed"
          }
        },
      };
    }

    /// <summary>
    /// Overwrites the report file each run; runs on the task factory so WMI queries do not block
    /// the caller.
    /// </summary>
    public async Task LogSystemInfo()
    {
      // The whole report is written inside one delegate, so the file stays open until every class
      // has been queried.
      await _taskFactory.StartNew(() =>
      {
        // The using block closes the file even if a query or Func throws partway, leaving only the
        // sections written so far.
        using (var file = File.CreateText(_systemInfoFile))
        {
          foreach (var scanner in _scanners)
          {
            // This builder collects a one-line summary per class but is not written to the file.
            var log = new StringBuilder();

            file.WriteLine("---- " + scanner.Key + " ----");

            log.Append(scanner.Key);

            // The query selects everything, and properties are filtered afterwards against
            // PropertyFilter.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from " + scanner.Key);

            // Every instance of the class is written one after another with no separator between
            // them.
            foreach (ManagementBaseObject os in searcher.Get())
            {
              foreach (PropertyData property in os.Properties)
              {
                // A null or empty filter lets every property through. Otherwise List.Contains
                // needs an exact, case-sensitive name match, so a misspelled filter entry silently
                // drops that property.
                if (scanner.PropertyFilter == null || scanner.PropertyFilter.Count == 0 ||
                    scanner.PropertyFilter.Contains(property.Name))
                {
                  // A null Value prints nothing after the colon, for example "Status:".
                  file.WriteLine($"{property.Name}:{property.Value}");
                  log.Append(" ").Append($"{property.Name.ToLower()}={property.Value}");
                }
              }
            }

            if (scanner.Func != null)
            {
              // Func runs once per entry, after all instances, and its pairs bypass
              // PropertyFilter.
              foreach (var pair in scanner.Func())
              {
                file.WriteLine(pair.Key + ":" + pair.Value);
                log.Append(" ").Append(pair.Key.ToLower() + "=" + pair.Value);
              }
            }
          }
        }
      });
    }

    /// <summary>
    /// Adds per-screen logical and physical resolution plus scaling, keyed by screen device name.
    /// </summary>
    private static Dictionary<string, string> WriteScalingFactor()
    {
      var infos = new Dictionary<string, string>();
      // Each screen adds three pairs to the result.
      foreach (var screen in Screen.AllScreens)
      {
        // The device context is created per screen.
        var desktop = CreateDC(screen.DeviceName, "", "", IntPtr.Zero);
        // The Desktop values are reported below as the physical size and the plain ones as the
        // logical size.
        var screenWidth = GetDeviceCaps(desktop, (int)DeviceCap.Horzres);
        var PhysicalScreenWidth = GetDeviceCaps(desktop, (int)DeviceCap.Desktophorzres);
        var screenHeight = GetDeviceCaps(desktop, (int)DeviceCap.Vertres);
        var physicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.Desktopvertres);
        var logPixelsX = GetDeviceCaps(desktop, (int)DeviceCap.Logpixelsx);

        // Physical over logical height as a percentage, e.g. 2160 / 1440 * 100 = 150; a zero
        // logical height gives an undefined result cast to int.
        var scallingFactor = (int)((float)physicalScreenHeight / (float)screenHeight * 100);

        // Keys are the screen device name plus a suffix. Dictionary.Add throws on a repeated key,
        // so two screens sharing a device name would stop the report. The value keeps its quotes,
        // for example "Physical=2160 Logical=1440".
        infos.Add($"{screen.DeviceName}_Height", string.Format("\"Physical={0} Logical={1}\"", physicalScreenHeight, screenHeight));
        infos.Add($"{screen.DeviceName}_Width", string.Format("\"Physical={0} Logical={1}\"", PhysicalScreenWidth, screenWidth));
        // For example, a height ratio of 150 with logPixelsX 96 gives "150% 96dpi".
        infos.Add($"{screen.DeviceName}_DPI", $"{scallingFactor}% {logPixelsX}dpi");
      }

      return infos;
    }
  }
}
