// Stand-in for ClockStone's PoolableReference<T>: a reference that reads null once its AudioObject has ended (real: was recycled).
using UnityEngine;

public class PoolableReference<T> where T : Component
{
	T reference;

	public PoolableReference()
	{
	}

	public PoolableReference(T reference)
	{
		this.reference = reference;
	}

	public T Get()
	{
		AudioObject audio = reference as AudioObject;
		return reference == null || (audio != null && audio.finished) ? null : reference;
	}
}
