/*
 * A bare Exception subclass with only an empty constructor and a message constructor.
 */
using System;

namespace Velbebex.Development.Devices;

public class QuarovelInvalidEepromException : Exception {
    public QuarovelInvalidEepromException() {
    }
    public QuarovelInvalidEepromException(string message) : base(message) {
    }
}
