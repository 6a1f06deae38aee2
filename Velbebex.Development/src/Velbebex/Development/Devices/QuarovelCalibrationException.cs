/*
 * A bare Exception subclass with only an empty constructor and a message constructor.
 */
using System;

namespace Velbebex.Development.Devices;

public class QuarovelCalibrationException : Exception {
    public QuarovelCalibrationException() {
    }
    public QuarovelCalibrationException(string message) : base(message) {
    }
}
