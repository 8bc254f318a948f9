/*
 * Removes devices that have dropped out of the layout, with their wires, when the models are
 * resynchronized. Resynchronize collects the element ids of every layout and then checks each
 * system device that has a DMX slave or DALI line input interface against them. If any such device
 * is missing, the user is asked whether to delete them all, and a refusal aborts. The wire model's
 * update is ended on every return path, whether the result is true or false. The remaining
 * observer hooks do nothing, and saving is never blocked.
 */
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali.Topology;
using Torverex.Devices.Interfaces.Dmx.Topology;
using log4net;
using Sympholight.MessageBoxThemed;
using System.Collections.Generic;
using System.Windows;

namespace Sympholight.Editor.AddressMapping
{
  public class WireModelObserver : IModelObserver
  {
    /// <summary>
    /// Wire model whose EndUpdate is called on each exit from Resynchronize.
    /// </summary>
    private readonly WireModel m_structure;
    private readonly ISystemModel m_systemModel;
    private readonly LayoutModel m_layoutModel;
    private readonly Window m_window;
    private readonly ILog m_log = LogManager.GetLogger( "be.torverex.logfile.AddressMapping" );

    public WireModelObserver( WireModel wireModel, ISystemModel systemModel, LayoutModel layoutModel, Window window )
    {
      m_structure = wireModel;
      m_systemModel = systemModel;
      m_layoutModel = layoutModel;
      m_window = window;
    }


    /// <summary>
    /// Nothing needs preparing here because all the work happens in Resynchronize.
    /// </summary>
    public void BeforePrepareModelChange()
    {
    }

    public void PrepareModelChange()
    {
    }

    /// <summary>
    /// Remove every Dmx slave or Dali line input device that is not present in the layout, together with its wires.
    /// </summary>
    public bool Resynchronize()
    {
      // A HashSet gives fast membership checks, and ids repeated across several layouts collapse
      // into one entry.
      HashSet<System.Guid> layoutdeviceIds = new HashSet<System.Guid>();
      List<ISystemDevice> problemDevices = new List<ISystemDevice>();

      for( int i = 0; i < m_layoutModel.Layouts.Count; i++ )
      {
        foreach( var item in m_layoutModel.Layouts[i].Elements )
        {
          layoutdeviceIds.Add( item.Id );
        }
      }

      //Find the devices with problems
      for( int i = 0; i < m_systemModel.Devices.Count; i++ )
      {
        ISystemDevice systemDevice = m_systemModel.Devices[i];

        // Only devices with one of these two interfaces are checked, so devices of other kinds
        // stay even when they are absent from the layout.
        if( systemDevice.FindSoleInterface( DmxSlaveBusInterface.Type ) != null ||
            systemDevice.FindSoleInterface( DaliLineInputBusInterface.Type ) != null )
        {
          if( !layoutdeviceIds.Contains( systemDevice.ID ) )
          {
            problemDevices.Add( systemDevice );
          }
        }
      }

      //For Dmx slaves or Dali slaves that we didn't find back in the layout
      if( problemDevices.Count > 0 )
      {
        // The device count is formatted into the prompt; any answer other than Yes, including
        // closing the box, deletes nothing and returns false.
        if( Sympholight.MessageBoxThemed.MessageBox.Show( m_window, string.Format( Sympholight._Editor.AddressMapping.res._2941, problemDevices.Count ),
          Sympholight._Editor.AddressMapping.res._3177, MessageBoxButton.YesNo, MessageBoxImage.Question ) != MessageBoxResult.Yes )
        {
          m_log.Error( Sympholight._Editor.AddressMapping.res._3257 );
          m_structure.EndUpdate();
          return false;
        }
      }
      else
      {
        m_structure.EndUpdate();
        return true;
      }

      // All deletions are grouped inside one Plugin-caller update of the system model.
      m_systemModel.BeginUpdate( Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType.Plugin );

      for( int to = 0; to < problemDevices.Count; to++ )
      {
        ISystemDevice sd = problemDevices[to];
        // Each device loses at most one wire where it is the source and one where it is the
        // target; null means there is no such wire.
        var from = m_structure.GetWireFromSource( sd.ID );
        var to2 = m_structure.GetWireFromTarget( sd.ID );

        if( from != null )
        {
          m_structure.RemoveWire( from );
        }
        if( to2 != null )
        {
          m_structure.RemoveWire( to2 );
        }

        m_systemModel.Delete( sd );
      }

      m_systemModel.EndUpdate( Torverex.Devices.Contracts.Internal.Configuration.Enums.UpdateCallerType.Plugin );

      m_structure.EndUpdate();

      return true;
    }

    public void NotifyResynchronizeCompleted()
    {
    }

    /// <summary>
    /// Saving is always allowed to proceed.
    /// </summary>
    public bool PrepareSaveToStream()
    {
      return true;
    }

    public void NotifySaveToStreamCompleted()
    {
    }
  }
}
