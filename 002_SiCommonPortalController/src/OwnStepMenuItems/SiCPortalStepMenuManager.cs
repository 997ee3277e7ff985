using System.Threading.Tasks;

namespace SiCommonPortalController.OwnStepMenuItems
{
    public static class SiCPortalStepMenuManager
    {
        public delegate Task OwnStepMenuItemFunction();

        /// <summary>
        /// What the host's step menu invokes for the portal's own step menu item.
        /// </summary>
        public static OwnStepMenuItemFunction DoOwnStepMenuItemFunction;
    }
}
