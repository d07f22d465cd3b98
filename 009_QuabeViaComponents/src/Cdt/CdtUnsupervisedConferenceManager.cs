/*
 * Tracks, for each conference id, the extension appearances taking part in an unsupervised
 * conference and which appearance holds its connected call. Every change is posted with
 * BeginInvoke to the dispatcher thread, so the dictionary is only read or written there. Get runs
 * inline when already on that thread and otherwise blocks with Invoke. AddOrCreate and
 * RemoveOrDelete maintain membership, UpdateConnected refreshes the connected appearance from the
 * latest connection list, and UnsupervisedConferenceInfo pushes each change into the appearances.
 */
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuabeVia.Components.Cdt
{
   public class CdtUnsupervisedConferenceManager : ICdtUnsupervisedConferenceManager
   {
      private readonly IDispatcherProvider _dispatcherProvider;

      /// <summary>
      /// Keyed by conference id. An entry can have no related appearances when it was created by
      /// UpdateConnected or by Get with createWhenNotFound.
      /// </summary>
      private readonly Dictionary<string, UnsupervisedConferenceInfo> _conferences;

      public CdtUnsupervisedConferenceManager(IDispatcherProvider dispatcherProvider)
      {
         _dispatcherProvider = dispatcherProvider;
         _conferences = new Dictionary<string, UnsupervisedConferenceInfo>();
      }

      public void AddOrCreate(string conferenceId, ICdtExtensionAppearanceModel la)
      {
         _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
         {
            if (!_conferences.TryGetValue(conferenceId, out var unsupervisedConference))
            {
               _conferences[conferenceId] = new UnsupervisedConferenceInfo();
            }

            // AddRelated itself does not check for duplicates, so an appearance added twice is
            // listed only once because of this check.
            if (!_conferences[conferenceId].RelatedAppearances.Contains(la))
            {
               _conferences[conferenceId].AddRelated(la);
            }
         }));
      }

      public void RemoveOrDelete(string conferenceId, ICdtExtensionAppearanceModel la)
      {
         _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
         {
            if (_conferences.TryGetValue(conferenceId, out var unsupervisedConference))
            {
               unsupervisedConference.DeleteRelated(la);
               // The conference is forgotten once its last appearance leaves. An unknown id is
               // ignored.
               if (!unsupervisedConference.RelatedAppearances.Any())
               {
                  _conferences.Remove(conferenceId);
               }
            }
         }));
      }

      public void UpdateConnected(IList<CloudDialToneConnection> cloudDialToneConnections)
      {
         _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
         {
            // Every known conference is updated. One with no matching connection gets null, which
            // clears the joined flag on its members. When two connections share an id, only the
            // first one counts.
            foreach (KeyValuePair<string, UnsupervisedConferenceInfo> kvp in _conferences)
            {
               var connection = cloudDialToneConnections.FirstOrDefault(c => c.ConferenceId == kvp.Key);
               kvp.Value.SetConnectedAppearance(connection?.Underlying as ICdtExtensionAppearanceModel);
            }

            // Connections for conferences not yet tracked get a new entry holding only the
            // connected appearance. Connections without a conference id are skipped.
            foreach (var connection2 in cloudDialToneConnections.Where(c => c.ConferenceId != null))
            {
               if (!_conferences.ContainsKey(connection2.ConferenceId))
               {
                  var info = new UnsupervisedConferenceInfo();
                  _conferences[connection2.ConferenceId] = info;
                  info.SetConnectedAppearance(connection2.Underlying as ICdtExtensionAppearanceModel);
               }
            }
         }));
      }

      public IList<ICdtExtensionAppearanceModel> Get(string conferenceId, bool createWhenNotFound, bool getOriginal)
      {
         if (_dispatcherProvider.Dispatcher.CheckAccess())
         {
            // getOriginal returns the live collection, which keeps changing as members come and
            // go. Otherwise a copied list is returned. The result is null when the id is unknown
            // and createWhenNotFound is false.
            return getOriginal
               ? (IList<ICdtExtensionAppearanceModel>)GetTarget(conferenceId, createWhenNotFound)
               : GetTarget(conferenceId, createWhenNotFound)?.ToList();
         }

         IList<ICdtExtensionAppearanceModel> result = null;
         _dispatcherProvider.Dispatcher.Invoke(() =>
         {
            if (getOriginal)
            {
               result = GetTarget(conferenceId, createWhenNotFound);
            }
            else
            {
               result = GetTarget(conferenceId, createWhenNotFound)?.ToList(); //in case list is being appended
            }
         });
         return result;
      }

      private ObservableCollection<ICdtExtensionAppearanceModel> GetTarget(string conferenceId, bool createWhenNotFound)
      {
         // The helper reads the dictionary and may add to it, and that dictionary is only touched
         // on the dispatcher thread.
         if (!_dispatcherProvider.Dispatcher.CheckAccess()) throw new System.InvalidOperationException("must be called from dispatcher");
         if (_conferences.TryGetValue(conferenceId, out var unsupervisedConference))
         {
            // The cast succeeds because RelatedAppearances exposes the backing
            // ObservableCollection itself.
            return unsupervisedConference.RelatedAppearances as ObservableCollection<ICdtExtensionAppearanceModel>;
         }

         if (createWhenNotFound)
         {
            var autoCreatedConference = new UnsupervisedConferenceInfo();
            _conferences[conferenceId] = autoCreatedConference;
            return autoCreatedConference.RelatedAppearances as ObservableCollection<ICdtExtensionAppearanceModel>;
         }

         return null;
      }
   }
}
