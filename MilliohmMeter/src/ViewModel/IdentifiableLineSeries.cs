/*
 * Line series from the LiveCharts SkiaSharp view for items of type TModel, with an extra Guid Id
 * that can be set only in an object initializer.
 */
using LiveChartsCore.SkiaSharpView;
using System;

namespace MilliohmMeter.ViewModel {
    public class IdentifiableLineSeries<TModel> : LineSeries<TModel> {
        private readonly Guid _identifier;

        public Guid Id {
            get { return _identifier; }
            init { _identifier = value; }
        }

        public IdentifiableLineSeries()
            : base() { }
    }
}
