/*
 * A ChangeableList of Int32 prefilled with count entries of defaultValue, which is zero when
 * omitted.
 */
using System;
using System.IO.Pin;
using System.IO.I2C.List;

namespace System.IO.I2C
{
	public class DacChannelCollection:ChangeableList<System.Int32>
	{
		public DacChannelCollection(int count,Int32 defaultValue)
	    {
			for(int i=0;i<count;i++)
			{
				this.Add(defaultValue);
			}
		}

		public DacChannelCollection(int count):this(count,0)
		{
			
		}
	}
}
