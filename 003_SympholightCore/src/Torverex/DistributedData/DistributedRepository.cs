using System.Collections.Generic;
using System.Linq;

namespace Torverex.DistributedData
{
	/// <summary>
	/// A named, versioned set of distributed objects of one instance. Transient repositories hold
	/// what is found at run time and are not saved with the project.
	/// </summary>
	public abstract class DistributedRepository
	{
		protected DistributedRepository(InstanceRepositoryPool instanceRepositoryPool, string name, IEnumerable<FunctionRepository> functionRepositories, bool isTransient, int version)
		{
			Name                 = name;
			IsTransient          = isTransient;
			Version              = version;
			FunctionRepositories = functionRepositories?.ToArray() ?? new FunctionRepository[0];
			instanceRepositoryPool?.Add(this);
		}

		public string Name { get; }

		public bool IsTransient { get; }

		public int Version { get; }

		protected IReadOnlyList<FunctionRepository> FunctionRepositories { get; }

		/// <summary>
		/// Tells the repository that its objects were restored from elsewhere.
		/// </summary>
		public abstract void Reload();

		/// <summary>
		/// Lists the objects as parallel arrays of type, identifier and property data.
		/// </summary>
		internal abstract void EnumerateObjects(out string[] types, out string[] identifiers, out byte[][] properties);

		/// <summary>
		/// Replaces the objects by the given ones (parallel arrays as made by EnumerateObjects) and
		/// reloads the repository.
		/// </summary>
		internal abstract void ReplaceObjects(string[] types, string[] identifiers, byte[][] properties);
	}

	/// <summary>
	/// Repository of objects of one kind. Creating or deleting an object offers it to the
	/// function repositories, which keep the objects that provide their function.
	/// </summary>
	public abstract class DistributedRepository<TObjectType> : DistributedRepository
		where TObjectType : DistributedObject
	{
		private readonly object _sync = new object();
		private List<TObjectType> _objects = new List<TObjectType>();

		protected DistributedRepository(InstanceRepositoryPool instanceRepositoryPool, string name, IEnumerable<FunctionRepository> functionRepositories, bool isTransient, int version)
			: base(instanceRepositoryPool, name, functionRepositories, isTransient, version)
		{}

		/// <summary>
		/// A snapshot: changes replace the list, so it may be read while objects come and go.
		/// </summary>
		public IReadOnlyList<TObjectType> Objects => _objects;

		public TObjectType Find(string identifier)
		{
			return _objects.FirstOrDefault(o => o.Identifier == identifier);
		}

		public TObjectType Create(string type, string identifier)
		{
			var newObject = Construct(type, identifier);
			lock (_sync)
			{
				_objects = new List<TObjectType>(_objects) { newObject };
			}

			foreach (var functionRepository in FunctionRepositories)
				functionRepository.Add(newObject);

			OnObjectCreated(newObject);
			return newObject;
		}

		public bool Delete(string identifier)
		{
			TObjectType oldObject;
			lock (_sync)
			{
				oldObject = _objects.FirstOrDefault(o => o.Identifier == identifier);
				if (oldObject == null)
					return false;

				var objects = new List<TObjectType>(_objects);
				objects.Remove(oldObject);
				_objects = objects;
			}

			foreach (var functionRepository in FunctionRepositories)
				functionRepository.Remove(oldObject);

			OnObjectDeleted(oldObject);
			(oldObject as System.IDisposable)?.Dispose();
			return true;
		}

		public override void Reload()
		{
			foreach (var distributedObject in _objects)
				distributedObject.Reload();

			OnReload();
		}

		internal override void EnumerateObjects(out string[] types, out string[] identifiers, out byte[][] properties)
		{
			var objects = _objects;
			types       = objects.Select(o => o.Type).ToArray();
			identifiers = objects.Select(o => o.Identifier).ToArray();
			properties  = objects.Select(o => o.SaveProperties()).ToArray();
		}

		internal override void ReplaceObjects(string[] types, string[] identifiers, byte[][] properties)
		{
			foreach (var oldObject in _objects)
				Delete(oldObject.Identifier);

			for (var i = 0; i < types.Length; i++)
				Create(types[i], identifiers[i]).LoadProperties(properties[i]);

			Reload();
		}

		protected abstract TObjectType Construct(string type, string identifier);

		protected virtual void OnObjectCreated(TObjectType newObject)
		{}

		protected virtual void OnObjectDeleted(TObjectType oldObject)
		{}

		protected virtual void OnReload()
		{}
	}
}
