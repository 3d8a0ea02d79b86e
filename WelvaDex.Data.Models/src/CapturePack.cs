/*
 * Models packs of captures, each with a total count, a used count, a validity date and a deletion
 * flag, plus a list type holding several packs.
 */
using System;
using System.Collections.Generic;

namespace WelvaDex.Data.Models
{
    public class CapturePackCollection : List<CapturePack>, IModelBase
    { }

    public class CapturePack : ModelBase
    {
        public IEnumerable<Capture> Captures { get; set; }
        public int NbCaptures { get; set; }
        public int UsedCaptures { get; set; }
        public DateTime ValidityDate { get; set; }
        public bool Deleted { get; set; }
    }

    public enum CapturePackKind
    {
        none = 0,
        monthly = 1,
        booster = 2
    }
}
