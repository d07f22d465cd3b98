/*
 * Chooses a button's opacity from a multi-binding. The first two values are the inactive and
 * active opacities, the third is the current status, and any further values are the statuses that
 * count as inactive. Each Convert reparses all inputs into the fields, then returns the inactive
 * opacity when the status is missing or listed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DrariRia.Dto;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class VirtualCtiButtonStatusToOpacityConverter  : CachedMarkupExtension, IMultiValueConverter
{
	private double _inactiveOpacity = 1;
	private double _activeOpacity = 1;
	private readonly IList<StatusCode?> _inactiveStatuses = new List<StatusCode?>(); 
	private StatusCode? _currentStatus;
	

	public object Convert(object[] values, Type targetType, object parameter,CultureInfo culture)
	{
		// With fewer than four values there is no inactive status to compare against, so full
		// opacity is returned.
		if (values == null || values.Length < 4)
			return 1.0;

		ParseParameters(values);
		if (!_currentStatus.HasValue || _inactiveStatuses.Contains(_currentStatus))
			return _inactiveOpacity;

		return _activeOpacity;
	}

	private void ParseParameters(object[] values)
	{
		// An opacity bound as an int or string is not a double, so it falls back to 1.0. For
		// example, {0.4, 1.0, CallRejectedResponse, CallRejectedResponse} gives 0.4.
		_inactiveOpacity = GetValue(values[0], 1.0);
		_activeOpacity = GetValue(values[1], 1.0);
		_currentStatus = GetValue<StatusCode?>(values[2]);

		// Cleared on every call so statuses from an earlier binding evaluation do not linger.
		_inactiveStatuses.Clear();
		foreach (var inactiveStatus in values.Skip(3))
		{
			var status = GetValue<StatusCode?>(inactiveStatus); 
			if (status.HasValue)
				_inactiveStatuses.Add(status);
		}
	}

	private T GetValue<T>(object value, T defaultValue = default(T))
	{
		if (value is T t)
			return t;

		return defaultValue;
	}
	
	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
	{
		return new object[] { Binding.DoNothing };
	}

}
