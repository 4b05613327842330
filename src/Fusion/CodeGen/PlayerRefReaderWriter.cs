/*
 * Reads and writes PlayerRef values in raw network memory, using a fixed stride of 4 bytes per
 * element, and keeps one shared boxed instance behind the interface.
 */
namespace Fusion.CodeGen {
  using System.Runtime.CompilerServices;
  using Fusion;
  using Fusion.Sockets;
  using Fusion.Statistics;

  [WeaverGeneratedAttribute]
  [PreserveInPlugin]
  internal unsafe struct PlayerRefReaderWriter : IElementReaderWriter<PlayerRef> {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [PreserveInPlugin]
    [WeaverGeneratedAttribute]
    public PlayerRef Read(byte* data, int index) {
      // Element index times 4 gives the byte offset, so index 3 reads from data + 12.
      return *(PlayerRef*)(data + index * 4);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [PreserveInPlugin]
    [WeaverGeneratedAttribute]
    public void Write(byte* data, int index, PlayerRef val) {
      *(PlayerRef*)(data + index * 4) = val;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [PreserveInPlugin]
    [WeaverGeneratedAttribute]
    public int GetElementWordCount() {
      // One 4-byte word per element, which matches the 4-byte stride used in Read and Write.
      return 1;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [PreserveInPlugin]
    [WeaverGeneratedAttribute]
    public int GetElementHashCode(PlayerRef val) {
      return val.GetHashCode();
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [WeaverGeneratedAttribute]
    public static IElementReaderWriter<PlayerRef> GetInstance() {
      // The default struct is boxed once into the static field and that same interface reference
      // is returned on every later call.
      if (Instance == null) {
        Instance = (IElementReaderWriter<PlayerRef>)default(PlayerRefReaderWriter);
      }
      return Instance;
    }
    [WeaverGeneratedAttribute]
    public static IElementReaderWriter<PlayerRef> Instance;
  }
}
