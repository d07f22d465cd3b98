/*
 * Declares the state kept across named-pipe messages: pipe name, user token, login state and a
 * button list with clear, single-update, removal and bulk-update operations.
 */
using C9LocalController.Protocol;
using System.Collections.Generic;

namespace C9SymphonyIntegration
{
    public interface ISymphonyCache
    {
        string PipeName { get; set; }

        /// <summary>
        /// UserSymphonyLoginStep polls this until it is non-empty after sending a JWT request.
        /// </summary>
        string SymphonyToken { get; set; }

        IList<ButtonState> Buttons { get; }
        LoginStateContext LoginStateContext { get; set; }
        void Clear();
        void UpdateButton(ButtonState buttonState);
        void RemoveButton(ButtonState buttonState);
        void UpdateButtons(List<ButtonState> buttonStates);
    }
}
