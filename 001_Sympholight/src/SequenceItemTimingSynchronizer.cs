/*
 * Keeps a sequence item's start and length in step with an effect item while it is active. Start
 * stores the two objects and an offset and subscribes to the content's PropertyChanged event, and
 * Stop unsubscribes. Each change to any property owned by the controlled item copies that item's
 * length, and its start plus the offset, onto the sequence item.
 */
using Torverex.Content.Model;
namespace Sympholight
{
	internal sealed class SequenceItemTimingSynchronizer
	{
		private readonly DesignTimeContent m_content;
		private bool m_isActive;
		private DesignTimeContentObject m_effectSequenceItem;
		private DesignTimeContentObject m_controlledEffectItem;
		/// <summary>
		/// Example: an offset of 500 and an effect start of 1200 give a sequence start of 1700.
		/// </summary>
		private long m_initialOffsetMs;

		public SequenceItemTimingSynchronizer(DesignTimeContent content)
		{
			m_content = content;
		}

		public void Start(DesignTimeContentObject parent, DesignTimeContentObject effectSequenceItem, DesignTimeContentObject controlledEffectItem, long initialOffsetMs)
		{
			m_effectSequenceItem = effectSequenceItem;
			m_controlledEffectItem = controlledEffectItem;
			m_initialOffsetMs = initialOffsetMs;
			if(m_content != null)
			{
				m_content.PropertyChanged += OnPropertyChanged;
			}
			m_isActive = true;
		}

		public void Stop()
		{
			m_isActive = false;
			if(m_content != null)
			{
				m_content.PropertyChanged -= OnPropertyChanged;
			}
		}

		private void OnPropertyChanged(object sender, DesignTimePropertyEventArgs e)
		{
			// The flag guards events that arrive after Stop but are still delivered to this
			// handler.
			if(m_isActive)
			{
				DesignTimeProperty property = e.Property;
				if (property != null && property.OwnerObject == m_controlledEffectItem)
				{
					m_effectSequenceItem.SetPropertyValue(SequenceItem.PropertyStart, m_initialOffsetMs + m_controlledEffectItem.GetPropertyValue(EffectLayer.PropertyStart));
					m_effectSequenceItem.SetPropertyValue(SequenceItem.PropertyLength, m_controlledEffectItem.GetPropertyValue(EffectLayer.PropertyLength));
				}
			}
		}
	}
}
