/*
 * A bare Exception subclass with only an empty constructor and a message constructor.
 */
using System;

namespace Velbebex.Development.Devices;
public class QuarovelRelaySwitchException : Exception {
    public QuarovelRelaySwitchException() {
    }
    public QuarovelRelaySwitchException(string message) : base(message) {
    }
}
