/*
 * Writes DALI scene values from a source channel to target channels and records each edit as one
 * undoable command. Both methods add the source device's ID and value first, then one ID and one
 * value per target, so the two lists stay index-aligned. Those lists go to NA together with the
 * source channel's index, narrowed to a byte, and the source device's model. CopySceneValue
 * spreads the source value to the targets. OffsetSceneValue instead reads each target's own stored
 * scene definition and shifts it.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Interfaces.Dali;
using Sympholight.Commands;

namespace A;

internal sealed class DaliSceneValueEditor : AZ {
    private readonly ICommandManager undoRedoManager;
    private readonly BZ scene;

    public DaliSceneValueEditor(ICommandManager undoRedoManager, BZ scene) {
        this.undoRedoManager = undoRedoManager;
        this.scene = scene;
    }

    public ICommandManager UndoRedoManager => undoRedoManager;

    public BZ Scene => scene;

    public void CopySceneValue(VE channel, byte sceneNumber, List<VE> targets) {
        var sourceDevice = channel.Parent;
        var sourceValue = ((ME) channel).ValueInternal;
        var identifierList = new List<Guid>();
        var daliSceneValueList = new List<DaliSceneValue>();
        var sourceSystemDevice = sourceDevice.SystemDevice;
        identifierList.Add(sourceSystemDevice.ID);
        daliSceneValueList.Add(sourceValue);
        // A null or too-short target list skips the loop, but a command is still recorded holding
        // the source entry alone.
        if (targets != null && targets.Count > OF.IQ(85903))
            foreach (var target in targets) {
                var targetDevice = target.Parent;
                // Each copy gets its Index set to the target channel's index before it is stored
                // and listed.
                var daliSceneValue = sourceValue;
                daliSceneValue.Index = target.Index;
                ((ME) targetDevice.Channels[channel.Index]).ValueInternal = daliSceneValue;
                identifierList.Add(targetDevice.SystemDevice.ID);
                daliSceneValueList.Add(daliSceneValue);
            }

        UndoRedoManager.RecordCommand(new NA(Scene, identifierList, (byte) channel.Index, daliSceneValueList, sourceSystemDevice.Model));
    }

    public void OffsetSceneValue(VE channel, int offset, List<VE> targets) {
        var sourceDevice = channel.Parent;
        var sourceValue = ((ME) channel).ValueInternal;
        var identifierList = new List<Guid>();
        var daliSceneValueList = new List<DaliSceneValue>();
        var systemDevice = sourceDevice.SystemDevice;
        identifierList.Add(systemDevice.ID);
        daliSceneValueList.Add(sourceValue);
        if (targets != null && targets.Count > OF.IQ(85907))
            foreach (var target in targets) {
                var targetDevice = target.Parent;
                identifierList.Add(targetDevice.SystemDevice.ID);
                // The starting value comes from the target device's scene-definition attribute,
                // not from its channel model.
                var attributeValue =
                    targetDevice.SystemDevice.GetAttributeValue(DaliBallastType.AttributeSceneDefinition);
                var daliSceneValue = new DaliSceneValue(attributeValue, target.Index);
                // Below the OF.iqe threshold the offset replaces the value; otherwise it is added.
                // The byte cast keeps only the low 8 bits (offset 300 becomes 44, offset -1
                // becomes 255), and byte addition wraps past 255.
                if (daliSceneValue.Value < OF.iqe(85911))
                    daliSceneValue.Value = (byte) offset;
                else
                    daliSceneValue.Value += (byte) offset;
                // Values above the OF.iqe limit are clamped to a fixed OF.iqe value before being
                // stored.
                if (daliSceneValue.Value > OF.iqe(85919))
                    daliSceneValue.Value = OF.iqe(85927);

                ((ME) targetDevice.Channels[target.Index]).ValueInternal = daliSceneValue;
                daliSceneValueList.Add(daliSceneValue);
            }

        UndoRedoManager.RecordCommand(new NA(Scene, identifierList, (byte) channel.Index, daliSceneValueList,
            systemDevice.Model));
    }
}
