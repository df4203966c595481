/*
 * Serializable data contract pairing a list of manufacturers with an integer version; both
 * properties are data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace InfinityCommon
{
	[DataContract(Namespace = "http://www.vellato.com", Name = "ManufacturerList")]
	public class ManufacturerList
	{
		private List<Manufacturer> manufacturers = null;
		/// <summary>
		/// Stays zero until set or deserialized.
		/// </summary>
		private int version = 0;
		[DataMember()]
		public List<Manufacturer> Manufacturers
		{
			get
			{
				return this.manufacturers;
			}
			set
			{
				this.manufacturers = value;
			}
		}

		[DataMember()]
		public int Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}
	}
}
