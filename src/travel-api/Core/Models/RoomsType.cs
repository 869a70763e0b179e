/*
 * One room option in a Price answer. RoomTypeCode is a '|'-separated text whose sixth part is
 * Base64 from EncryptDecryptData; the tests decode it as "price|currency|supplierdeadline".
 * BoardBasis and TotalPrice give each option's meal plan and price.
 */
namespace HotelBookingEngine
{
    public class RoomsType
    {
        public string Status { get; set; }
        public bool CheckCNX { get; set; }
        public bool CheckRatesMandatory { get; set; }
        public string FilterMealType { get; set; }
        public string BoardBasis { get; set; }
        public decimal TotalPrice { get; set; }
        public string FreeText { get; set; }
        public string Offer { get; set; }
        public decimal OriginalAmount { get; set; }
        public string RoomTypeCode { get; set; }
        public BasicAmenity RoomAmenities { get; set; }
        public string OtherFacilities { get; set; }
        public string RoomType { get; set; }
        public CancelPenaltiesType CancelPolicies { get; set; }
    }
}
