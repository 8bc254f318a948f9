/*
 * Upgrades a stored wire model from version 1 to version 2, changing the given model in place.
 * UpdateModel picks one start wire per chain id and records a chain for it in the first layout
 * that contains the start wire's source device. It then walks all wires in list order so that each
 * device belongs to the first chain that reached it. Any later chain that shares a device is
 * dropped together with its wires and chain record, and the number removed is logged as an error.
 * Models that are not version 1 wire models pass through untouched.
 */
using System.Collections.Generic;
using System.Reflection;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using log4net;

namespace SympholightCore.ShowManagement.Persistence.WireModel
{
    public sealed class PersistentWireModelUpdater1To2 : IPersistentModelUpdater
    {
        /// <summary>
        /// Supplies the layouts that are searched to decide which layout each chain belongs to.
        /// </summary>
        private readonly Torverex.Devices.Arrangement.LayoutModel m_layoutModel;

        public PersistentWireModelUpdater1To2(Torverex.Devices.Arrangement.LayoutModel layoutModel)
        {
            m_layoutModel = layoutModel;
        }

        private static readonly ILog locLogger =
            LogManager.GetLogger(
                MethodBase.GetCurrentMethod().DeclaringType);

        #region IPersistentModelUpdater Members

        public System.Type GetPersistentModelType()
        {
            return typeof(PersistentWireModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int>
        GetSupportedPreviousVersions()
        {
            // Only version 1 models are offered to this updater, and the check in UpdateModel
            // enforces the same rule.
            return new List<int>() { 1 }.AsReadOnly();
        }

        public IPersistentModel
        UpdateModel(
            IPersistentModel previousModel,
            IList<IPersistentModel> allModels)
        {
            PersistentWireModel existingWire = previousModel as PersistentWireModel;

            // Anything else is returned unchanged, so running the updater on an already upgraded
            // model has no effect.
            if (existingWire == null
                || previousModel.Version != 1)
            {
                return previousModel;
            }

            existingWire.Version = 2;

            var chainsPerLayout =
                new Dictionary<System.Guid, PersistentWire>();

            // Pairs of chain id and target device. A wire whose source appears here within its own
            // chain has another wire feeding it, so it cannot be that chain's head.
            var chainTargets =
                new HashSet<System.Tuple<System.Guid, System.Guid>>();
            foreach (PersistentWire targetWire in existingWire.Wires)
            {
                chainTargets.Add(System.Tuple.Create(targetWire.Chain, targetWire.Target));
            }

            // The dictionary is keyed by chain id. It holds the first wire seen for each chain.
            // That wire is swapped for a wire whose source is no target within the same chain,
            // so the chain's head wire ends up as the start whatever the list order. For wires
            // B->C then A->B, A->B ends up as the start. For the order A->B then B->C, A->B stays.
            foreach (PersistentWire existingWireItem in existingWire.Wires) 
            {
                if(chainsPerLayout.TryGetValue(
                        existingWireItem.Chain,
                        out PersistentWire chainWire))
                {
                    if (!chainTargets.Contains(
                            System.Tuple.Create(existingWireItem.Chain, existingWireItem.Source)))
                    {
                        chainsPerLayout[
                            existingWireItem.Chain] = existingWireItem;
                    }
                }
                else
                {
                    chainsPerLayout.Add(
                        existingWireItem.Chain,
                        existingWireItem);
                }
            }

            foreach (var dev2Chain in chainsPerLayout)
            {
                var wire = dev2Chain.Value;
                var chainID = dev2Chain.Key;

                // Only the first layout whose device index holds the start wire's source gets the
                // chain. If no layout holds it, no chain record is added for that chain id, though
                // its wires stay unless removed below.
                foreach(var existingLayout in m_layoutModel.Layouts)
                {
                    if(existingLayout.DeviceToIndex.ContainsKey(
                        wire.Source))
                    {
                        existingWire.Chains.Add(new PersistentChain()
                        {
                            ID = chainID,
                            Layout = existingLayout.ID,
                            StartWire = wire.ID
                        });

                        break;
                    }
                }
            }

            // Maps each device to the chain that currently owns it. chainsToBeDeleted collects the
            // chains that reached a device already owned by another chain.
            Dictionary<System.Guid, System.Guid> source2ChainRetained =
                new Dictionary<System.Guid, System.Guid>();
            HashSet<System.Guid> chainsToBeDeleted = new HashSet<System.Guid>();

            int wiresDeleted = 0;
            int chainsDeleted = 0;

            // Both ends of every wire are checked in list order, so the earliest chain to touch a
            // device keeps it. For wires A->B in chain X and then B->C in chain Y, X owns B and Y
            // is marked for deletion.
            foreach (PersistentWire wireToCheck in existingWire.Wires)
            {
                FnDevice2Chain(
                    wireToCheck.Source,
                    wireToCheck.Chain,
                    ref source2ChainRetained,
                    ref chainsToBeDeleted);

                FnDevice2Chain(
                    wireToCheck.Target,
                    wireToCheck.Chain,
                    ref source2ChainRetained,
                    ref chainsToBeDeleted);
            }

            // Walks backwards so that removing an entry does not shift the entries still to be
            // visited.
            for (int i = existingWire.Wires.Count - 1; i >= 0; --i)
            {
                var wireToConsider = existingWire.Wires[i];

                if (chainsToBeDeleted.Contains(wireToConsider.Chain))
                {
                    existingWire.Wires.Remove(wireToConsider);
                    ++wiresDeleted;
                }
            }

            for (int i = existingWire.Chains.Count - 1; i >= 0; --i)
            {
                var chainToConsider = existingWire.Chains[i];

                if (chainsToBeDeleted.Contains(chainToConsider.ID))
                {
                    existingWire.Chains.Remove(chainToConsider);
                    chainsToBeDeleted.Remove(chainToConsider.ID);
                    ++chainsDeleted;
                }
            }

            if (wiresDeleted > 0
                || chainsDeleted > 0)
            {
                locLogger.Error(
                    $"Upgrade process removed {wiresDeleted} wires and {chainsDeleted} Chains.");
            }

            return existingWire;
        }

        /// <summary>
        /// Applies the ownership rule for one device. A device not seen before is given to this
        /// chain. A device whose owner is already marked for deletion is handed to this chain
        /// without marking it. A device owned by a different chain marks this chain for deletion,
        /// and a device already owned by this chain changes nothing.
        /// </summary>
        private void FnDevice2Chain(
           System.Guid checkedDevice,
           System.Guid chain,
           ref Dictionary<System.Guid, System.Guid> source2ChainRetained,
           ref HashSet<System.Guid> chainsToBeDeleted)
        {
            if (source2ChainRetained.TryGetValue(checkedDevice, out System.Guid retainedChainID))
            {
                if (chainsToBeDeleted.Contains(retainedChainID))
                {
                    source2ChainRetained[checkedDevice] = chain;
                    return;
                }

                if (!retainedChainID.Equals(chain))
                {
                    chainsToBeDeleted.Add(chain);
                }
            }
            else
            {
                source2ChainRetained.Add(checkedDevice, chain);
            }
        }

        #endregion
    }
}
