/*
 * Supplies the fixed car catalogue shown on the car selection screen. CarScreen binds the list
 * returned here as a ListBox's ItemsSource. Each entry's position in the list is therefore the
 * selection index that screen reports, and that index is later turned into a car detail request.
 */
using System.Collections.Generic;

namespace LantaTix.MenuClasses.SelectCar
{
    public class CarListItem
    {
        
        /// <summary>
        /// The same brand string on all six entries.
        /// </summary>
        public string Brand { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// Builds a new six-item list on every call, so callers can change it without affecting
        /// others. Reordering entries changes which detail a given selection index maps to.
        /// </summary>
        public static List<CarListItem> GetCarListItem()
        {
            return new List<CarListItem>()
                       {
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Fabia RS"
                           },
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Fabia Monte Carlo"
                           },
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Fabia S2000"
                           },
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Octavia Combi RS"
                           },
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Superb"
                           },
                           new CarListItem(){
                               Brand = "ŠKODA",
                               FullName = "Yeti"
                           }
                       };
        }
    }
}
