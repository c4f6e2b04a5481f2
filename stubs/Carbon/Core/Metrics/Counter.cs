// Stand-in for the Carbon engine's metrics counter (Carbon.Core.Metrics).
namespace Carbon.Core.Metrics
{
    public sealed class Counter
    {
        public string Name { get; }
        public long Value { get; private set; }

        public Counter(string name)
        {
            Name = name;
        }

        public void Increment()
        {
            ++Value;
        }
    }
}
