/*
 * Replays a saved distributed-data storage model into a DataHubClient. The model's repositories
 * are walked in order, and the objects of each one are sent in a single DistributeObjectListSync
 * call. Only a PersistentDistributedDataStorage at version 1 is accepted; any other type or
 * version makes loading return false, and an update is handled as a full reload.
 */
using System;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.DistributedData.NetFramework;

namespace SympholightCore.ShowManagement.Persistence.DistributedData
{
    internal class DistributedDataModelReader : IPersistentModelReader
    {
        private readonly DataHubClient _dataHubClient;

        public DistributedDataModelReader(DataHubClient dataHubClient)
        {
            _dataHubClient = dataHubClient ?? throw new ArgumentNullException(A.OPS.K(168501));
        }

        public Type GetPersistentModelType()
        {
            return typeof(SympholightCore.ShowManagement.Persistence.DistributedData.PersistentDistributedDataStorage);
        }

        public Type GetEditableModelType()
        {
            return typeof(DataHubClient);
        }

        public int GetPersistentModelVersion()
        {
            return 1;
        }

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            var model = persistentModel as SympholightCore.ShowManagement.Persistence.DistributedData.PersistentDistributedDataStorage;
            // The as-cast yields null for any other model type, so a foreign model and a version
            // other than 1 both end here with false and nothing sent.
            if (model == null || model.Version != 1) return false;

            if (model.Repositories == null)
            {
                return true;
            }

            for (var i = 0; i < model.Repositories.Count; i++)
            {
                var repository = model.Repositories[i];
                if (repository.Objects != null)
                {
                    // The three arrays are parallel, so types[j], ids[j] and dataList[j] describe
                    // one object; a repository with three objects yields three arrays of length 3.
                    var types = new string[repository.Objects.Count];
                    var ids = new string[repository.Objects.Count];
                    var dataList = new byte[repository.Objects.Count][];

                    for (var j = 0; j < repository.Objects.Count; j++)
                    {
                        var obj = repository.Objects[j];
                        types[j] = obj.Type;
                        ids[j] = obj.Identifier;
                        // Properties holds Base64 text, and bad text throws FormatException. That
                        // exception is not caught here, so repositories already sent stay sent.
                        dataList[j] = Convert.FromBase64String(obj.Properties);
                    }


                    _dataHubClient.DistributeObjectListSync(repository.Name, repository.Version, true, types, ids, dataList);
                }
            }
            return true;
        }

        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            return LoadFromPersistentModel(persistentModel);
        }
    }
}
