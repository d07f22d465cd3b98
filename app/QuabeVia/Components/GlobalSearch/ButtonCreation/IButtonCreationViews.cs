// Stands in for the button creation views' and load step's interfaces, which no part holds: the
// services under which the module registers the views and the view model, and which the chain's
// steps name as their views.
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public interface IButtonCreationChooseCallTypeView
    {
    }

    public interface IButtonCreationChooseSelfGroupView
    {
    }

    public interface IButtonCreationChooseTargetGroupView
    {
    }

    public interface IButtonCreationConfirmationView
    {
    }

    public interface IButtonCreationLoadDataView
    {
    }

    public interface IButtonCreationLoadDataViewModel
    {
    }
}
