/*
 * Holds one decoded measurement record and works out its display values from raw fields set inside
 * the assembly. Raw systole, heart rate and central pressure values are kept in private
 * properties. The public getters return either the raw value or 0, based on Condition and range
 * checks. Code turns the same raw values into a list of short status strings, and CDIA is worked
 * out from the already masked CSBP.
 */
using System;
using System.Collections.Generic;
using WBP_Office.Enum;

namespace WBP_Office.Class
{
    public class MData
    {
        public int Index { get; set; }
        public int Condition { get; set; }
        public bool AverageCalculationWhenMeasurement { get; set; }
        /// <summary>
        /// Reads 0 when Condition is 3; in that case the raw value shows up only through Code.
        /// </summary>
        public int Systole { get { return Condition != 3 ? _Systole : 0; } internal set { _Systole = value; } }
        private int _Systole { get; set; }
        public int DiaStole { get; set; }
        /// <summary>
        /// Passes 0 and 30 to 239 through and reads 0 for anything else; e.g. raw 25 reads 0 here
        /// and adds "LO" to Code, raw 250 adds "HI".
        /// </summary>
        public int Hr { get { return _Hr is 0 or (>= 30 and < 240) ? _Hr : 0; } internal set { _Hr = value; } }
        private int _Hr { get; set; }
        public DateTimeOffset Time { get; set; }
        public bool LowBattery { get; set; }
        public bool Anti_Artifact { get; set; }
        public bool Start_of_a_manual_measurement { get; set; }
        public bool Afib { get; set; }
        public int MAP { get; set; }
        public int mean_CBP_data { get { return (Condition == 1 && _mean_CBP_data == 0xffff && _PVR_length == 0xffff) ? 0 : _mean_CBP_data; } internal set { _mean_CBP_data = value; } }
        private int _mean_CBP_data { get; set; }
        public int PVR_length { get { return (Condition == 1 && _mean_CBP_data == 0xffff && _PVR_length == 0xffff) ? 0 : _PVR_length; } internal set { _PVR_length = value; } }
        private int _PVR_length { get; set; }
        /// <summary>
        /// True only when Condition is 1 and both raw values equal 0xffff; the same test makes
        /// mean_CBP_data, PVR_length and CSBP read 0.
        /// </summary>
        public bool CBP_Error { get { return Condition == 1 && _mean_CBP_data == 0xffff && _PVR_length == 0xffff; } }
        public int CSBP { get { return (Condition == 1 && _mean_CBP_data == 0xffff && _PVR_length == 0xffff) ? 0 : _CSBP; } internal set { _CSBP = value; } }
        private int _CSBP { get; set; }
        /// <summary>
        /// Built from the masked CSBP: CSBP 120 and CPP 40 give 80, while in the CBP_Error case the
        /// result is -CPP.
        /// </summary>
        public int CDIA { get { return CSBP - CPP; } }
        public int CPP { get; set; }

        /// <summary>
        /// Builds a new list on each read: "4" for low battery first, then at most one entry from
        /// Condition, then "LO" or "HI"; Conditions outside 1 to 7 add nothing, so the list can be
        /// empty.
        /// </summary>
        public List<string> Code
        {
            get
            {
                List<string> list = new();
                if (LowBattery)
                {
                    list.Add("4");
                }
                switch (Condition)
                {
                    case 1:
                        if (_mean_CBP_data == 0xffff && _PVR_length == 0xffff)
                        {
                            list.Add($"ER {_CSBP}");
                        }
                        break;
                    case 2:
                        list.Add("5");
                        break;
                    case 3:
                        // A raw value of 70 is reported as "ER F" instead of as a number.
                        if (_Systole == 70)
                        {
                            list.Add("ER F");
                        }
                        else
                        {
                            list.Add($"ER {_Systole}");
                        }
                        break;
                    case 4:
                        list.Add("7");
                        break;
                    case 5:
                        list.Add("1");
                        break;
                    case 6:
                        list.Add("3");
                        break;
                    case 7:
                        list.Add("2");
                        break;
                }
                if (_Hr != 0 && _Hr < 30)
                {
                    list.Add("LO");
                }
                if (_Hr >= 240)
                {
                    list.Add("HI");
                }
                return list;
            }
        }
    }
}
