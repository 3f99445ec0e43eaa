/*
 * Extends MData with two measurement counters, history and current.
 */
namespace WBP_Office.Class
{
    public class MData_Measurement : MData
    {
        public int History_Measurement_Times { get; set; }
        public int Current_Measurement_Times { get; set; }
    }
}
