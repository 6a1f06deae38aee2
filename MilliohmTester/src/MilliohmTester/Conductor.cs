/*
 * Describes one conductor material by id, display name and a linear temperature coefficient, read
 * and written as XML attributes, and corrects a measured resistance back to the material's
 * reference temperature.
 */
using System;
using System.Xml.Serialization;

using MilliohmTester.Properties;

namespace MilliohmTester;

[Serializable]
public record Conductor
{
    private readonly Guid id;
    private readonly double coefficient;
    private readonly double referenceTemperature;

    private bool isCustom;
    private string name = string.Empty;

    public Conductor()
    {
    }

    /// <summary>
    /// The built-in aluminum conductor of the embedded list.
    /// </summary>
    public static Conductor Aluminum => ConductorManager.Current.Get(new Guid("8703CD2C-CA4C-4E43-95D3-06D4FA322CB4"))!;

    [XmlAttribute(AttributeName = "guid")]
    public Guid Id
    {
        get => id;
        init => id = value;
    }

    [XmlAttribute(AttributeName = "name")]
    public string Name
    {
        get
        {
            // Built-in conductors store a resource key and show its localized text when one
            // exists; custom names are shown as typed.
            if (!IsCustom)
            {
                if (Resources.ResourceManager.GetString(name, Resources.Culture) is string resourceString)
                {
                    return resourceString;
                }
            }

            return name;
        }
        init => name = value;
    }

    [XmlAttribute(AttributeName = "coefficient")]
    public double Coefficient
    {
        get => coefficient;
        init => coefficient = value;
    }

    [XmlAttribute(AttributeName = "temperature")]
    public double ReferenceTemperature
    {
        get => referenceTemperature;
        init => referenceTemperature = value;
    }

    /// <summary>
    /// Not serialized, so ConductorManager sets it after loading custom conductors.
    /// </summary>
    [XmlIgnore]
    public bool IsCustom
    {
        get => isCustom;
        internal set => isCustom = value;
    }

    public double GetTemperatureAdjustedResistance(double resistance, double temperature)
    {
        // Divides by 1 + coefficient × (temperature − reference): with coefficient 0.004,
        // reference 20 and temperature 45 the divisor is 1.1, so 1.0 ohm becomes about 0.909 ohm;
        // a NaN temperature yields NaN.
        return (temperature is double.NaN)
            ? double.NaN
            : resistance / (1 + (Coefficient * (temperature - ReferenceTemperature)));
    }
}
