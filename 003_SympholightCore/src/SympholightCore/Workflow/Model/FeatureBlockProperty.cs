/*
 * Runtime block property holding a reference-counted content object that starts as null. Each read
 * of Value adds a reference to the object it returns. Storing a different object releases the old
 * one before referencing the new one, while storing the same object changes nothing. Destroying
 * the property stores null, which releases the last object held.
 */
using Torverex.Content.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model
{
	/// <summary>
	/// The <see cref="RuntimeBlockProperty{T}"/> for Feature properties. Needs to keep the content object alive during property update.
	/// </summary>
	sealed class FeatureBlockProperty : RuntimeBlockProperty<RuntimeContentObject>
	{
		public FeatureBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor)
			: base(owner, propertyDescriptor, null)
		{
		}

		public override RuntimeContentObject Value
		{
			get
			{
				var currentValue = base.Value;
				currentValue?.AddReference();
				return currentValue;
			}
			set
			{
				var currentValue = base.Value;
				var newValue = value;
				if (!ReferenceEquals(newValue, currentValue))
				{
					currentValue?.Release();
					base.Value = newValue;
					newValue?.AddReference();
				}
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Value = null;
		}
	}
}
