/*
 * Search results; Program.cs creates both empty, then Search fills them by ref.
 */
using System.Collections.Generic;

namespace HotelBookingEngine
{
    public class HotelSearchRS
    {
        public List<HotelStay> HotelStays { get; set; }
        public Filter Filter { get; set; }
    }
}
