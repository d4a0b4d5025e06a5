// The host's part: builds the scene in code, steps Unity's player loop on the stand-in and prints what happens.
using System;

static class Program {
  static int Main() {
    Console.WriteLine("example: nothing to host yet");
    return 0;
  }
}
