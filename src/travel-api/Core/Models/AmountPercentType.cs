/*
 * A cancellation penalty's charge; getDefaultCancelPolicy sets only BasisType, to FlatRate,
 * leaving Amount zero.
 */
namespace HotelBookingEngine
{
    public class AmountPercentType
    {
        public decimal Amount { get; set; }
        public AmountPercentTypeBasisType BasisType { get; set; }
        public int NmbrOfNights { get; set; }
        public decimal Percent { get; set; }
    }
}
