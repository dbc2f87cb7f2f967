/*
 * A log target registered under the name "debugger", with an empty Write.
 */
namespace FirstFloor.XamlSpy.Services.Log
{
    class DebuggerTarget : LogTarget
    {
        public DebuggerTarget()
            : base("debugger")
        {
        }

        /// <summary>
        /// The body is empty, so messages routed here produce no output.
        /// </summary>
        public override void Write(LogMessage message)
        {
        }
    }
}
