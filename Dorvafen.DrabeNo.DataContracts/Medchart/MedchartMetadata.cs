/*
 * Serializes chart start and end dates, type and state in a fixed element order, with every member
 * optional; ChartStateId and MedchartId carry no DataMember attribute, so the serializer never
 * writes or reads them.
 */
namespace Dorvafen.DrabeNo.DataContracts.Medchart
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "http://provider.example/integration/v1", Name = "MedchartMetadata")]
    public class MedchartMetadata
    {
        public MedchartMetadata() 
        {
        }

        [DataMember(Order = 1, IsRequired = false)]
        public DateTime ChartStartDate { get; set; }

        [DataMember(Order = 2, IsRequired = false)]
        public DateTime ChartEndDate { get; set; }

        [DataMember(Order = 3, IsRequired = false)]
        public string ChartType { get; set; }

        [DataMember(Order = 4, IsRequired = false)]
        public string ChartState { get; set; }

        public int ChartStateId { get; set; }

        public int MedchartId { get; set; }
    }
}
