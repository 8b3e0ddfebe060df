/*
 * Declares a class with no state and only an empty parameterless constructor.
 */
using AppKit;
using Foundation;

namespace QuadaVel.ProPlusUpdater.Class
{
    public class RegistryManage
    {
        #region Constructors

        public RegistryManage()
        {
        }

        #endregion
    }
}
