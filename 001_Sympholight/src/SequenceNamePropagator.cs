/*
 * Carries a rename of a sequence's identifier or display name into the same property of the
 * sequence's trigger points and cues. OnPropertyChanging records the old value and which property
 * is changing, and OnPropertyChanged then rewrites that property on each child in the owner's
 * TriggerPoints and Cues collections. Activate and Deactivate add and remove both handlers
 * together, and a repeated call has no effect.
 */
using System;
using Torverex.Content.Model;
namespace Sympholight
{
	public sealed class SequenceNamePropagator
	{
		private readonly DesignTimeContent m_content;
		private bool m_isActive;
		private bool m_needIdentifierUpdate;
		private bool m_needNameUpdate;
		/// <summary>
		/// Old value captured in the changing event; while it is null, the changed handler returns
		/// without doing anything.
		/// </summary>
		private string m_oldSequenceName;
		public SequenceNamePropagator(DesignTimeContent content)
		{
			m_content = content;
		}

		public void Activate()
		{
			if(!m_isActive)
			{
				m_content.PropertyChanging += OnPropertyChanging;
				m_content.PropertyChanged += OnPropertyChanged;
				m_isActive = true;
				// Cleared on activation so only a recorded changing event triggers propagation.
				m_needIdentifierUpdate = false;
			}
		}

		public void Deactivate()
		{
			if(m_isActive)
			{
				m_isActive = false;
				m_content.PropertyChanged -= OnPropertyChanged;
				m_content.PropertyChanging -= OnPropertyChanging;
			}
		}

		private void OnPropertyChanged(object sender, DesignTimePropertyEventArgs e)
		{
			if(m_oldSequenceName == null)
			{
				return;
			}
			if(m_needIdentifierUpdate)
			{
				// Uses the owner and the new value from the changed event and clears the flag, so
				// each recorded change propagates once.
				processNamePathSubtree(e.Property.OwnerObject, BaseContentClass.PropertyIdentifier, (string)e.Property.Value);
				m_needIdentifierUpdate=false;
			}
			if(m_needNameUpdate)
			{
				processNamePathSubtree(e.Property.OwnerObject, BaseContentClass.PropertyDisplayName, (string)e.Property.Value);
				m_needNameUpdate=false;
			}
		}
		private void processNamePathSubtree(DesignTimeContentObject nodeElement , StringPropertyDescriptor pre, string newName)
		{
			processPropertyObjects(pre, newName, nodeElement.GetProperty(Sequence.PropertyTriggerPoints) as DesignTimeProperty<CollectionPropertyValue<DesignTimeContentObject>>);
			processPropertyObjects(pre, newName, nodeElement.GetProperty(Sequence.PropertyCues) as DesignTimeProperty<CollectionPropertyValue<DesignTimeContentObject>>);
		}
		private void processPropertyObjects(StringPropertyDescriptor property, string newName, DesignTimeProperty<CollectionPropertyValue<DesignTimeContentObject>> collection)
		{
			if(collection != null)
			{
				foreach(DesignTimeContentObject child in collection.Value)
				{
					string oldTriggerPointName = child.GetPropertyValue(property);
					// An empty old name makes the new name a prefix: new "Intro" turns "_Cue1"
					// into "Intro_Cue1". Otherwise every occurrence is replaced: old "Seq", new
					// "Main" turns "Seq_Seq2" into "Main_Main2".
					if(string.IsNullOrEmpty(m_oldSequenceName))
					{
						oldTriggerPointName = newName + oldTriggerPointName;
					}
					else
					{
						oldTriggerPointName = oldTriggerPointName.Replace(m_oldSequenceName, newName);
					}
					child.SetPropertyValue(property, oldTriggerPointName);
				}
			}
		}
		private void OnPropertyChanging(Object sender, DesignTimePropertyEventArgs e)
		{
			// Only properties owned by objects of the Sequence class or its kinds are recorded;
			// changes on other objects leave the flags untouched.
			if (e.Property.Description == BaseContentClass.PropertyIdentifier && e.Property.OwnerObject.Type.ContentClass.IsKindOf(Sequence.Class))
			{
				m_needIdentifierUpdate = true;
				m_oldSequenceName = (string)e.Property.Value;
			}
			if (e.Property.Description == BaseContentClass.PropertyDisplayName && e.Property.OwnerObject.Type.ContentClass.IsKindOf(Sequence.Class))
			{
				m_needNameUpdate = true;
				m_oldSequenceName = (string)e.Property.Value;
			}
		}
	}
}
