/*
 * Checks an activity record's note field by field through chained calls, then reports with Test.
 * Each Compare, Check or Has method builds a named pass or fail result and ListFails keeps only
 * the failures, so the list holds exactly the checks that failed since the last Test. Test prints
 * the failed names, clears the list and returns whether none failed, which lets one validator run
 * several rounds of checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.Services.ActivityRecordMonitor;

namespace C9Automation.Models.ActivityRecord
{
    public class ActivityRecordValidate : IActivityRecordValidate
    {
        /// <summary>
        /// The note is read once here; assigning a new Note to the record later is not seen by the
        /// checks.
        /// </summary>
        private readonly ActivityRecord _activityRecord;
        private readonly Note _note;
        /// <summary>
        /// Holds failed checks in call order; a check chained twice can appear twice.
        /// </summary>
        private readonly List<ValidationObject> _listFails = new List<ValidationObject>();

        public ActivityRecordValidate(ActivityRecord activityRecord)
        {
            _activityRecord = activityRecord;
            _note = activityRecord.Note;
        }

        /// <summary>
        /// Strings compare with ordinal ==, so case differences fail and a null expected value
        /// passes only against a null field.
        /// </summary>
        public ActivityRecordValidate CompareCr(string cr)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareCr",
                Valid = _note.Cr == cr
            });
            return this;
        }

        public ActivityRecordValidate CompareCrEvent(string crEvent)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareCrEvent",
                Valid = _note.CrEvent == crEvent
            });
            return this;
        }

        public ActivityRecordValidate CompareCrActive(string crActive)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareCrActive",
                Valid = _note.CrActive == crActive
            });
            return this;
        }

        public ActivityRecordValidate CompareC9Ref(string c9Ref)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareC9Ref",
                Valid = _note.C9RefNum == c9Ref
            });
            return this;
        }

        /// <summary>
        /// Int fields compare by value; an unset int in Note is 0, so expecting 0 passes against
        /// it.
        /// </summary>
        public ActivityRecordValidate CompareIface(int iFace)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareIface",
                Valid = _note.IFace == iFace
            });
            return this;
        }

        public ActivityRecordValidate CompareButtonLabel(string buttonLabel)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareButtonLabel",
                Valid = _note.ButtonLabel == buttonLabel
            });
            return this;
        }

        public ActivityRecordValidate CompareFile(string file)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareFile",
                Valid = _note.File == file
            });
            return this;
        }

        public ActivityRecordValidate CompareConnectedNumber(string connectedNumber)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareConnectedNumber",
                Valid = _note.ConnectedNumber == connectedNumber
            });
            return this;
        }

        public ActivityRecordValidate CompareFarEndConnectedName(string farEndName)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareFarEndConnectedName",
                Valid = _note.FarEndConnectedName == farEndName
            });
            return this;
        }

        public ActivityRecordValidate CompareMyNumber(string myNumber)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareMyNumber",
                Valid = _note.MyNumber == myNumber
            });
            return this;
        }

        public ActivityRecordValidate CompareExtLine(string extLine)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareExtLine",
                Valid = _note.ExtLine == extLine
            });
            return this;
        }

        public ActivityRecordValidate CompareVcId(int vcId)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareVcId",
                Valid = _note.VcId == vcId
            });
            return this;
        }

        public ActivityRecordValidate CompareVcInst(int vcInst)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareVcInst",
                Valid = _note.VcInst == vcInst
            });
            return this;
        }

        public ActivityRecordValidate CompareUsId(string usId)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareUsId",
                Valid = _note.UsId == usId
            });
            return this;
        }

        public ActivityRecordValidate CompareUcId(string ucId)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareUcId",
                Valid = _note.UcId == ucId
            });
            return this;
        }

        public ActivityRecordValidate CompareROpt(bool rOpt)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareROpt",
                Valid = _note.ROpt == rOpt
            });
            return this;
        }

        public ActivityRecordValidate CompareVer(string ver)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareVer",
                Valid = _note.Ver == ver
            });
            return this;
        }

        /// <summary>
        /// TimeSpan equality compares ticks, so offsets built from hours or from minutes match when
        /// their lengths are equal.
        /// </summary>
        public ActivityRecordValidate CompareUtcOffset(TimeSpan utcOffset)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareUtcOffset",
                Valid = _note.UtcOffset == utcOffset
            });
            return this;
        }

        public ActivityRecordValidate CheckTsIsSame(string ts)
        {
            ListFails(new ValidationObject
            {
                Name = "CheckTsIsSame",
                Valid = _note.Ts == ts
            });
            return this;
        }

        /// <summary>
        /// Opposite test to CheckTsIsSame on the same field; chaining both with one value always
        /// adds exactly one failure.
        /// </summary>
        public ActivityRecordValidate CheckTsIsDifferent(string ts)
        {
            ListFails(new ValidationObject
            {
                Name = "CheckTsIsDifferent",
                Valid = _note.Ts != ts
            });
            return this;
        }

        public ActivityRecordValidate CompareTsNow(int tsNow)
        {
            ListFails(new ValidationObject 
            {
                Name = "CompareTsNow",
                Valid = _note.TsNow == tsNow
            });
            return this;
        }

        public ActivityRecordValidate CompareFailedAudioDevice(bool failedAudioDevice)
        {
            ListFails(new ValidationObject
            {
                Name = "CompareFailedAudioDevice",
                Valid = _note.FailedAudioDevice == failedAudioDevice
            });
            return this;
        }

        /// <summary>
        /// Contains uses ArUser's own Equals, whatever that compares; the ById and ByLastName
        /// variants below match one field instead.
        /// </summary>
        public ActivityRecordValidate HasSpecifiedUser(ArUser user)
        {
            ListFails(new ValidationObject
            {
                Name = "HasSpecifiedUser",
                Valid = _note.Users.Contains(user)
            });
            return this;
        }

        public ActivityRecordValidate HasSpecifiedUserById(int userId)
        {
            // Passes when at least one user has the id; further users with the same id make no
            // difference.
            ListFails(new ValidationObject
            {
                Name = "HasSpecifiedUserById",
                Valid = _note.Users.Any(s => s.Id == userId)
            });
            return this;
        }

        public ActivityRecordValidate HasSpecifiedUserByLastName(string lastName)
        {
            ListFails(new ValidationObject
            {
                Name = "HasSpecifiedUserByLastName",
                Valid = _note.Users.Any(s => s.LastName == lastName)
            });
            return this;
        }

        /// <summary>
        /// Looks the user up by Id only and reads MicOn from the note's entry, not from the
        /// argument; a user missing from the note fails the same as mic off.
        /// </summary>
        public ActivityRecordValidate IsUsersMicOn(ArUser user)
        {
            var u = _note.Users.FirstOrDefault(s => s.Id == user.Id);
            ListFails(new ValidationObject
            {
                Name = "IsUsersMicOn",
                Valid = (u?.MicOn ?? false)
            });
            return this;
        }

        /// <summary>
        /// Example: CompareCr("a").CompareIface(2).Test() with Cr "a" and IFace 3 prints
        /// "CompareIface failed to validate" and returns false; a second Test right after returns
        /// true because the list was cleared.
        /// </summary>
        public bool Test()
        {
            var fails = _listFails.Any();
            if (fails)
            {
                var names = _listFails.Where(s => s.Valid == false).Select(s => s.Name);
                Console.WriteLine(string.Join(", ", names) + " failed to validate");
            }

            _listFails.Clear();
            return !fails;
        }

        /// <summary>
        /// Returns its argument unchanged; the check methods ignore it and return this for
        /// chaining.
        /// </summary>
        private ValidationObject ListFails(ValidationObject validationObject)
        {
            if (!validationObject.Valid)
            {
                _listFails.Add(validationObject);
            }

            return validationObject;
        }
    }
}
