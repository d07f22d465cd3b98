/*
 * Holds the members of one unsupervised conference and the appearance that holds its connected
 * call, and tells each member whether it is joined through another appearance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuabeVia.Components.Cdt
{
   public class UnsupervisedConferenceInfo
   {
      private readonly ObservableCollection<ICdtExtensionAppearanceModel> _relatedAppearances;

      public UnsupervisedConferenceInfo()
      {
         _relatedAppearances = new ObservableCollection<ICdtExtensionAppearanceModel>();
      }
      public ICdtExtensionAppearanceModel ConnectedAppearance { get; private set; }

      public IEnumerable<ICdtExtensionAppearanceModel> RelatedAppearances => _relatedAppearances;

      public void SetConnectedAppearance(ICdtExtensionAppearanceModel connectedAppearance)
      {
         // Members are updated only when the connected appearance actually changes. Each member is
         // flagged when a connected appearance exists and is not that member.
         if (ConnectedAppearance != connectedAppearance)
         {
            ConnectedAppearance = connectedAppearance;
            foreach (var la in RelatedAppearances)
            {
               la.UpdateJoinedUnsupervisedViaOther(connectedAppearance != null && la != connectedAppearance, false);
            }
         }
      }

      public void AddRelated(ICdtExtensionAppearanceModel la)
      {
         _relatedAppearances.Add(la);
         la.UpdateJoinedUnsupervisedViaOther(ConnectedAppearance != null && la != ConnectedAppearance, true);
      }

      public void DeleteRelated(ICdtExtensionAppearanceModel la)
      {
         _relatedAppearances.Remove(la);
         // The flag is cleared even if the appearance was not in the list.
         la.UpdateJoinedUnsupervisedViaOther(false, true);
      }
   }
}
