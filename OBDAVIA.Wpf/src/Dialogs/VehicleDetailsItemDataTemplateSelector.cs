/*
 * Chooses how to display a VehicleInformation item: one template when the vehicle has a generation
 * other than the base vehicle, another when it doesn't.
 */
using Quarovel.Vehicle;
using System.Windows;
using System.Windows.Controls;

namespace OBDAVIA.Wpf.Dialogs
{
    internal class VehicleDetailsItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is FrameworkElement element && item is VehicleInformation vehicle)
            {
                return vehicle.Generation != null && vehicle.Generation != Labor.VehicleGenerationNames.BaseVehicle ?
                    (DataTemplate)element.FindResource("VehicleInfoTemplate") :
                    (DataTemplate)element.FindResource("VehicleInfoTemplate_NoGeneration");
            }

            // Items that aren't VehicleInformation get null, so they use the default template.
            return null;
        }
    }
}
