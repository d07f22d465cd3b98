/*
 * Holds Symphony session state: pipe name, token, login context and each button's latest state
 * keyed by C9RefNumber, so a repeated update replaces its entry. Clear resets everything except
 * PipeName.
 */
using System.Collections.Generic;
using System.Linq;
using C9LocalController.Protocol;

namespace C9SymphonyIntegration;

public class SymphonyCache : ISymphonyCache
{
	private readonly Dictionary<string, ButtonState> _buttonStates;

	public string PipeName { get; set; }

	public string SymphonyToken { get; set; }

	public LoginStateContext LoginStateContext { get; set; }

	/// <summary>
	/// ToList builds a new list on each read, so later updates do not change a list already
	/// returned.
	/// </summary>
	public IList<ButtonState> Buttons => _buttonStates.Values.ToList();

	public SymphonyCache()
	{
		_buttonStates = new Dictionary<string, ButtonState>();
	}

	public void Clear()
	{
		SymphonyToken = null;
		LoginStateContext = null;
		_buttonStates.Clear();
	}

	public void UpdateButton(ButtonState buttonState)
	{
		_buttonStates[buttonState.C9RefNumber] = buttonState;
	}

	public void RemoveButton(ButtonState buttonState)
	{
		_buttonStates.Remove(buttonState.C9RefNumber);
	}

	public void UpdateButtons(List<ButtonState> buttonStates)
	{
		foreach (ButtonState buttonState in buttonStates)
		{
			_buttonStates[buttonState.C9RefNumber] = buttonState;
		}
	}
}
