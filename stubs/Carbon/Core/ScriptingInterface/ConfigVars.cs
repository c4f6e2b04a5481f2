// Stand-in for the Carbon engine's console variables (Carbon.Core.ScriptingInterface): a value the console can set,
// read as its value.
namespace Carbon.Core.ScriptingInterface
{
    public sealed class ConfigFloatVar
    {
        public float Value { get; set; }

        public ConfigFloatVar(float value)
        {
            Value = value;
        }

        public static implicit operator float(ConfigFloatVar var) { return var.Value; }
    }

    public sealed class ConfigBoolVar
    {
        public bool Value { get; set; }

        public ConfigBoolVar(bool value)
        {
            Value = value;
        }

        public static implicit operator bool(ConfigBoolVar var) { return var.Value; }
    }
}
