/*
 * Holds a record count and a list of MData records.
 */
using System.Collections.Generic;

namespace WBP_Office.Class {
    public class AllData {
        public int Count { get; set; }
        public List<MData> Datas = new List<MData>();
    }
}
