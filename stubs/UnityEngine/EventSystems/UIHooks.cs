// Stand-in glue (no Unity counterpart): ties the EventSystem's pointer dispatch and Graphic.CrossFadeAlpha to the
// stand-in engine's frame, from the moment the assembly loads, so input reaches handlers whether or not a UI type
// has been touched yet.
using System.Runtime.CompilerServices;

namespace UnityEngine.EventSystems
{
    internal static class UIHooks
    {
#pragma warning disable CA2255 // the stand-in engine is one assembly; subscribing at load is intended
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Subscribe()
        {
            StandIn.Engine.EarlyUpdate += EventSystem.DispatchPointer;
            StandIn.Engine.PostUpdate += UI.Graphic.CrossFade.Step;
            StandIn.Engine.Resetting += () =>
            {
                EventSystem.ClearStatic();
                UI.Graphic.CrossFade.Clear();
            };
        }
    }
}
