/*
 * Carries one remote measurement status report: state, measurement number out of total, countdown
 * and total time.
 */
using WBP_Office.Enum;

namespace WBP_Office.Class
{
    public class Remote_Measurement_Status
    {
        public Status Status { get; set; }
        public int Measurement_Number { get; set; }
        public int Measurement_Total { get; set; }
        public int Countdown { get; set; }
        public int TotalMeasurementTime { get; set; }
    }
}
