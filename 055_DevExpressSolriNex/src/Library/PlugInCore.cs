/*
 * Declares the delegate type used for navigation event handlers.
 */
namespace DevExpress.SolriNex.Library
{
    public delegate void NavigationEventHandler(object sender, NavigationEventArgs ea);
}
