/*
 * Contract that takes contacts and PBX extensions in Setup, undoes that work in TearDown, and
 * exposes a PbxInitialized flag.
 */
using System.Collections.Generic;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrameNix.Contracts.Contacts;

namespace C9ButtonBoard.Contracts.Common
{
    public interface IButtonBoardManager
    {
        bool PbxInitialized { get; }

        void Setup(IList<IContactInfo> contacts, IList<IExtension> extensions);
        void TearDown();
    }
}
