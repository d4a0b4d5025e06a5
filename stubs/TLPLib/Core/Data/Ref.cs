// Replacement for TLPLib's Ref<A> (a readable and writable value), written from its callers.
namespace com.tinylabproductions.TLPLib.Data {
  public interface Ref<A> { A value { get; set; } }
}
