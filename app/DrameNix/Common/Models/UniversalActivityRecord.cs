/*
 * Holds one activity record of a call as a flat set of string and number fields, with a short text
 * form for logs and a copy operation. Every field is a string, long or int, which is what makes
 * the shallow copy independent of the record it was taken from.
 */
using System;

namespace DrameNix.Common.Models
{
    public class UniversalActivityRecord : ICloneable
    {
        /// <summary>
        /// Fourteen digits with no separators, year first and a 24-hour clock.
        /// </summary>
        public static readonly string DateFormat = "yyyyMMddHHmmss";

        public long Id { get; set; }

        public string CrType { get; set; }

        public string ArType { get; set; }

        public string ArSource { get; set; }

        public string Cr { get; set; }

        public string CrEvent { get; set; }

        public string CrActive { get; set; }

        public string File { get; set; }

        public long Iface { get; set; }

        public string UcId { get; set; }

        public string UsId { get; set; }

        public string VcId { get; set; }

        public string VcInst { get; set; }

        public string ROpt { get; set; }

        public string Ts { get; set; }

        public string Ver { get; set; }

        public long TsNow { get; set; }

        public string UserName { get; set; }

        public int FirmId { get; set; }

        public string FirmName { get; set; }

        public int GroupId { get; set; }

        public string ConnectionId { get; set; }

        public string ButtonName { get; set; }

        public string Duration { get; set; }

        public int Offset { get; set; }

        public string StartTime { get; set; }

        public string StopTime { get; set; }

        public string StartAction { get; set; }

        public string StopAction { get; set; }

        public string FarEndUsers { get; set; }

        public string ConnnectionId { get; set; }

        public string MyNumber { get; set; }

        /// <summary>
        /// Joins ten of the fields with commas in a fixed order. A null string field appears as
        /// nothing between two commas.
        /// </summary>
        public override string ToString()
        {
            return $"{this.Cr}, {this.CrEvent}, {this.CrType}, {this.CrActive}, {this.File}, {this.Iface}, {this.UcId}, {this.Ts}, {this.TsNow}, {this.ButtonName}";
        }

        /// <summary>
        /// The shallow copy is enough because strings are immutable and the other fields are value
        /// types, so changing the copy leaves the source record untouched.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
