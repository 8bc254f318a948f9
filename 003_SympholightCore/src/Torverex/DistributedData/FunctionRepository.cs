using System.Collections.Generic;

namespace Torverex.DistributedData
{
	/// <summary>
	/// Keeps the objects of the distributed repositories that provide one function (implement
	/// one interface), so that the function can be driven without knowing the repositories.
	/// </summary>
	public abstract class FunctionRepository
	{
		public abstract void Add(DistributedObject distributedObject);

		public abstract void Remove(DistributedObject distributedObject);
	}

	/// <summary>
	/// Function repository of the objects implementing <typeparamref name="TFunction"/>. While a
	/// change runs, IsChanging is set and the list must not be walked.
	/// </summary>
	public abstract class FunctionRepository<TFunction> : FunctionRepository
		where TFunction : class
	{
		private readonly object _sync = new object();
		private List<TFunction> _objects = new List<TFunction>();
		private volatile bool _isChanging;

		public IReadOnlyList<TFunction> Objects => _objects;

		protected bool IsChanging => _isChanging;

		public override void Add(DistributedObject distributedObject)
		{
			if (distributedObject is TFunction function)
				Change(objects => objects.Add(function));
		}

		public override void Remove(DistributedObject distributedObject)
		{
			if (distributedObject is TFunction function)
				Change(objects => objects.Remove(function));
		}

		protected virtual void OnBeforeItemChange()
		{}

		protected virtual void OnAfterItemChange(int objectsCount)
		{}

		private void Change(System.Action<List<TFunction>> change)
		{
			int count;
			lock (_sync)
			{
				_isChanging = true;
				OnBeforeItemChange();
				var objects = new List<TFunction>(_objects);
				change(objects);
				_objects = objects;
				count = objects.Count;
				_isChanging = false;
			}

			OnAfterItemChange(count);
		}
	}
}
