/*
 * Holds, as settable properties with no logic, an object's identity, hash, size and timestamp, a
 * second set of the same values prefixed Right, and a result text with a numeric difference
 * amount.
 */
using System;

namespace VelbeTo.Tools
{
    public class ComparisonObjectInfo
    {
        public ComparisonObjectInfo()
        {
            // nothing to do here
        }

        public string KCID { get; set; }
        public string TypeAndId { get; set; }

        public string Type { get; set; }
        public string Id { get; set; }
        public string FullName { get; set; }
        public string Display { get; set; }
        public string Guid { get; set; }
        
        public string Hash { get; set; }
        public int Size { get; set; }
        public DateTime TimeStamp { get; set; }

        public string RightObjectId { get; set; }
        public string RightHash { get; set; }
        public int RightSize { get; set; }
        public DateTime RightTimeStamp { get; set; }
        
        public string Result { get; set; }
        public float DiffAmount { get; set; }
    }
}
