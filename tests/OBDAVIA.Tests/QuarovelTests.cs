using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using Quarovel;
using Quarovel.Plugins;
using Quarovel.Plugins.Generic;
using Quarovel.Utilities;
using Quarovel.Vehicle;

namespace OBDAVIA.Tests;

// A plug-in as a plug-in DLL would hold it; the abstract base comes first so the manager meets it first.
public abstract class TestDescriptorBase : QuarovelPluginDescriptor { }

public class TestDescriptor : TestDescriptorBase
{
    public TestDescriptor() { Id = new Guid("5B0E5A52-6C1E-4E0C-9C55-0D5D3A1C2B71"); }
    public override IQuarovelPlugin GetPluginInstance() => new TestPlugin { Descriptor = this };
}

public class TestPlugin : QuarovelPlugin
{
    public override object Content => null;
    public void RequestPanel(ISidePanel panel) => ShowSidePanel(panel);
    public void PrintStateChanged() => NotifyCanExecutePrintChanged();
    public VehicleInformation Vehicle => VehicleInformation;
}

public class QuarovelTests
{
    // A DLL whose type derives from a type of an assembly that is not there: GetTypes throws.
    private static void WriteBrokenDll(string path)
    {
        var missing = new PersistedAssemblyBuilder(new AssemblyName("MissingDependency"), typeof(object).Assembly);
        TypeBuilder gone = missing.DefineDynamicModule("Missing").DefineType("Gone", TypeAttributes.Public);
        gone.CreateType();
        var broken = new PersistedAssemblyBuilder(new AssemblyName("BrokenPlugin"), typeof(object).Assembly);
        broken.DefineDynamicModule("Broken").DefineType("Orphan", TypeAttributes.Public, gone).CreateType();
        broken.Save(path);
    }

    [Fact]
    public void PluginManager_FindsConcreteDescriptorsOncePerTypeAndReloads()
    {
        DirectoryInfo folder = Directory.CreateTempSubdirectory();
        File.Copy(typeof(TestDescriptor).Assembly.Location, Path.Combine(folder.FullName, "Plugin.dll"));
        File.WriteAllText(Path.Combine(folder.FullName, "Garbage.dll"), "not an assembly");
        WriteBrokenDll(Path.Combine(folder.FullName, "Broken.dll"));
        var manager = new PluginManager<IQuarovelPluginDescriptor>();
        int changes = 0;
        manager.PluginsChanged += (_, _) => changes++;

        manager.Locate(EqualityComparer<IQuarovelPluginDescriptor>.Create((a, b) => a.PluginTypeId == b.PluginTypeId, d => d.PluginTypeId.GetHashCode()));
        manager.LoadPlugins(folder);
        manager.ReloadPlugins();

        Assert.IsType<TestDescriptor>(Assert.Single(manager.Plugins));
        Assert.Equal(4, changes);
    }

    [Fact]
    public void PluginCallbacks_ReachWhatTheHostRegistered()
    {
        var plugin = (TestPlugin)new TestDescriptor().GetPluginInstance();
        var vehicle = new VehicleInformation { Make = "Make" };
        ISidePanel shown = null;
        int printChanges = 0;
        plugin.RegisterSidePanelRequestCallback(panel => shown = panel);
        plugin.RegisterNotifyCanExecutePrintChanged(() => printChanges++);
        plugin.RegisterVehicleInformationCallback(() => vehicle);

        var requested = new TestPanel();
        plugin.RequestPanel(requested);
        plugin.PrintStateChanged();

        Assert.Same(requested, shown);
        Assert.Equal(1, printChanges);
        Assert.Same(vehicle, plugin.Vehicle);
    }

    [Fact]
    public void VehicleInformation_SurvivesXmlRoundTripAndKindsAreLocalized()
    {
        var vehicle = new VehicleInformation { Make = "Make", Model = "Model", Year = 2020, Transmission = TransmissionKind.Dct, PrimaryFuel = FuelKind.Hybrid, Cylinders = 4, Configuration = ConfigurationKind.Flat, CapacityLiters = 2.5f };
        var copy = new VehicleInformation();
        copy.CopyFrom(vehicle);
        var serializer = new XmlSerializer(typeof(VehicleInformation[]));
        using var stream = new MemoryStream();
        serializer.Serialize(stream, new[] { copy });
        stream.Position = 0;

        Assert.Equal(vehicle, Assert.Single((VehicleInformation[])serializer.Deserialize(stream)));
        Assert.NotEqual(vehicle, new VehicleInformation { Make = "Make", Model = "Model", Year = 2020 });
        Assert.Equal(["DCT", "Hybrid", "Flat"], [TransmissionKind.Dct.GetLocalizedString(), FuelKind.Hybrid.GetLocalizedString(), ConfigurationKind.Flat.GetLocalizedString()]);
    }

    [Fact]
    public void MovingAverage_TracksItsWindowAndClears()
    {
        var average = new MovingAverage(3) { ZeroIfNotMature = true };
        average.Push([9.0, 1]);
        Assert.Equal(0, average.Current);

        average.Push([3.0, 2]);
        Assert.True(average.Mature);
        Assert.Equal(2, average.Current, 9);
        Assert.Equal((1.0, 3.0), (average.Min, average.Max));

        average.Clear();
        Assert.False(average.Mature);
        Assert.Null(average.Max);
        average.Push([4.0, 4, 4]);
        Assert.Equal((4.0, 4.0, 4.0), (average.Current, average.Min, average.Max));
    }

    [Fact]
    public void Slips_LoadingAFolderTwiceKeepsOnePluginPerId()
    {
        var manager = new PluginManager<IQuarovelPluginDescriptor>([new DirectoryInfo(AppContext.BaseDirectory), new DirectoryInfo(AppContext.BaseDirectory)]);

        Assert.Single(manager.Plugins);
    }

    [Fact]
    public void Slips_MovingAverageNamesTheBadArgument()
    {
        Assert.Equal("size", Assert.Throws<ArgumentException>(() => new MovingAverage(0)).ParamName);
        Assert.Equal("value", Assert.Throws<ArgumentException>(() => new MovingAverage(1).Push(double.NaN)).ParamName);
    }

    private sealed class TestPanel : ISidePanel
    {
        public string Caption => "Panel";
    }
}
