/*
 * Writes activity records from call details and tracks the login cycle. Add needs the user, record
 * types, notes, connection, far-end users and group id, while the button name, metadata notes and
 * recorder are optional and default to null. OnLogOff returns a Task to await; OnLogin does not.
 */
using System;
using System.Collections.Generic;

using MineTra.Contracts.Gateway.Models;

using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IActivityRecordStringService
    {
        void Add(
            string userName,
            CallRecordType crType,
            string arType,
            string arSource,
            string notes,
            string connectionId,
            IEnumerable<FarEndUserBase> endUsers,
            string myGroupId,
            string buttonName = null,
            IActivityRecordNotes metadataNotes = null,
            SocketObjectRecorder recorder = null);
        Guid GetGuid();
        void OnLogin();
        System.Threading.Tasks.Task OnLogOff();
    }
}
