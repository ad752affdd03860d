/*
 * Declares a callback signature that takes one integer and returns nothing.
 */
namespace TelveZa
{
    public delegate void AutoAdjustReally(int t);
}
