// Stand-in for FishNet's SyncVar: a plain value holder, with no networking.
namespace FishNet.Object.Synchronizing
{
    public class SyncVar<T>
    {
        public T Value { get; set; }
    }
}
