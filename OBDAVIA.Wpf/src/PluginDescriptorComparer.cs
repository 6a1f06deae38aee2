/*
 * Makes plug-in descriptors equal when their PluginTypeId values match, whatever their other
 * properties hold. App.OnStartup passes this comparer to the plug-in manager's Locate.
 */
using Quarovel.Plugins;
using System;
using System.Collections.Generic;

class PluginDescriptorComparer : IEqualityComparer<IQuarovelPluginDescriptor>
{
    public bool Equals(IQuarovelPluginDescriptor? a, IQuarovelPluginDescriptor? b)
    {
        if (a is not null &&
            b is not null)
        {
            return a.PluginTypeId.Equals(b.PluginTypeId);
        }
        else if (a is null &&
                 b is null)
        {
            // A null descriptor equals only another null.
            return true;
        }
        else
        {
            return false;
        }
    }

    public int GetHashCode(IQuarovelPluginDescriptor? a)
    {
        if (a is not null)
        {
            return a.PluginTypeId.GetHashCode();
        }
        else
        {
            // Null hashes to 0, which agrees with null being equal to null.
            return 0;
        }
    }
}
