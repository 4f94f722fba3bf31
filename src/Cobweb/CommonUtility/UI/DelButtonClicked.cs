/*
 * Callback signature for a button click that passes the TouchAppButton.
 */
namespace Cobweb.CommonUtility.UI
{
    public delegate void DelButtonClicked(TouchAppButton btn);
}
