/*
 * Plain holder for the car selection screen's headline and button text, with no logic of its own.
 */
using Data;

namespace LantaTix.MenuClasses.SelectCar
{
    /// <summary>
    /// Screen info
    /// </summary>
    public class ScreenInfo
    {
        #region Properties

        public string Headline { get; set; }
        public string ButtonContent { get; set; }

        #endregion

        #region Ctors

        public ScreenInfo()
        {
        }

        #endregion
   
    }
}
