/*
 * An immutable record pairing a C9RefNum with its observable button collection.
 */
using System.Collections.ObjectModel;
using DrameNix.Common.Models.Groups;

namespace QuabeVia.Components.RequestInvitation;

public record ButtonsChangedArgs(string C9RefNum, ObservableCollection<IBtnInfo> Buttons);
