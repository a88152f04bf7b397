/*
 * Declares a single parameterless delegate type that returns no value.
 */
namespace Zenith_Manager_Android.License
{
    public delegate void EventHandler_AcceptEndUserLicense();
}
