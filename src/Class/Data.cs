/*
 * Holds one decoded dataRead reply: the format byte and two lists of 16-bit values, those before
 * the separator in CBPData and those after it in CalCBP. Both lists start empty.
 */
using System.Collections.Generic;
using WBP_Office.Enum;
namespace WBP_Office.Class {
    public class Data {
        public DataFormat Format { get; set; }
        private List<int> _CBPData = new List<int>();
        private List<int> _CalCBP = new List<int>();

        public List<int> CBPData {
            get {
                return _CBPData;
            }

            set {
                _CBPData = value;
            }
        }

        public List<int> CalCBP {
            get {
                return _CalCBP;
            }

            set {
                _CalCBP = value;
            }
        }
    }
}
