/*
 * Chart axis from the LiveCharts SkiaSharp view with an extra Guid Id, which can be set only in an
 * object initializer.
 */
using LiveChartsCore.SkiaSharpView;
using System;

namespace MilliohmMeter.ViewModel {
    public class IdentifiableAxis : Axis {
        private readonly Guid _identifier;

        public Guid Id {
            get { return _identifier; }
            init { _identifier = value; }
        }

        public IdentifiableAxis()
            : base() { }
    }
}
