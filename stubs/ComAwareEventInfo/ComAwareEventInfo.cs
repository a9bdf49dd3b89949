// Stand-in for System.Runtime.InteropServices.ComAwareEventInfo, which Mono declares but does not
// implement (its constructor throws NotImplementedException). TinterComWrapper and
// Dispenser2Wrapper attach their device events through it. Compiled into WombatLegacy only
// (internal, so the wrappers bind to it and no other assembly sees it). As the framework class
// does: a COM object's handler is joined to the connection point of the source interface named by
// ComEventInterface (IID, DispId of the method of the same name); any other object gets the
// handler through the event of the interface.
namespace System.Runtime.InteropServices
{
    using System.Linq;
    using System.Reflection;

    internal class ComAwareEventInfo
    {
        private readonly EventInfo _innerEventInfo;

        public ComAwareEventInfo(Type type, string eventName)
        {
            _innerEventInfo = type.GetEvent(eventName);
        }

        public void AddEventHandler(object target, Delegate handler)
        {
            if (Marshal.IsComObject(target))
            {
                CombineComHandler(target, handler, true);
            }
            else
            {
                _innerEventInfo.AddEventHandler(target, handler);
            }
        }

        public void RemoveEventHandler(object target, Delegate handler)
        {
            if (Marshal.IsComObject(target))
            {
                CombineComHandler(target, handler, false);
            }
            else
            {
                _innerEventInfo.RemoveEventHandler(target, handler);
            }
        }

        private void CombineComHandler(object target, Delegate handler, bool add)
        {
            var comEventInterface = (ComEventInterfaceAttribute)_innerEventInfo.DeclaringType
                .GetCustomAttributes(typeof(ComEventInterfaceAttribute), false).Single();
            var sourceInterface = comEventInterface.SourceInterface;
            var dispId = ((DispIdAttribute)sourceInterface.GetMethod(_innerEventInfo.Name)
                .GetCustomAttributes(typeof(DispIdAttribute), false).Single()).Value;
            if (add)
            {
                ComEventsHelper.Combine(target, sourceInterface.GUID, dispId, handler);
            }
            else
            {
                ComEventsHelper.Remove(target, sourceInterface.GUID, dispId, handler);
            }
        }
    }
}
