/*
 * Doubly linked chain step: Next and Previous link neighbours, and View and ViewModel name the
 * types shown. Separate skip checks cover forward and backward moves, and SetParameter reports
 * success as a bool.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System;

    public interface IChainable
    {
        Type View { get; }

        Type ViewModel { get; }

        IChainable Next { get; set; }

        IChainable Previous { get; set; }

        bool SetParameter(object parameter);

        bool ShouldSkip();

        bool ShouldSkipWhenGoingPrevious();

        object GetParamForNextViewWhenCurrentIsSkipped();

        object GetParameter();
    }
}
