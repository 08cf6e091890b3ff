/*
 * Plain record tying a chart id to a code and a unit type with its numeric value.
 */
namespace Dorvafen.DrabeNo.DataContracts.Medchart
{
    public class MedchartType
    {
        public int MedchartID { get; set; }
        public string Code { get; set; }
        public string UnitType { get; set; }
        public int UnitValue { get; set; }
    }
}
