/*
 * Holds methods meant to be called from animation events. They start a particle system or pass
 * voice and sound-effect file paths to SoundManager. The particle target is found by a
 * slash-separated path, relative to this object.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
	public const char PATH_DELIMITER = '/';
	public const string UP_ONE_LEVEL = "..";

	public void PlayParticles(string objectPath = null)
	{
		GameObject obj = GetObjectAtPath(objectPath);
		ParticleSystem p = obj.GetComponent<ParticleSystem>();
		p.Play();
	}

	public void PlayVO(string filePath)
	{
		SoundManager.Instance.PlayVO(filePath);
	}

	public void PlaySFX(string filePath)
	{
		SoundManager.Instance.PlaySFX(filePath);
	}

	/// <summary>
	/// Walks the path one segment at a time from this transform: ".." moves to the parent, and any
	/// other name looks up a direct child with that name. For example, "../Sparks" goes to the
	/// parent and then to its child Sparks. A null or empty path returns this object.
	/// </summary>
	private GameObject GetObjectAtPath(string path)
	{
		if (path == null || path == string.Empty)
			return gameObject;
		
		Transform iter = transform;
		string[] splitPath = path.Split(PATH_DELIMITER);
		foreach (string objName in splitPath)
		{
			if (objName == UP_ONE_LEVEL)
				iter = iter.parent;
			else
				iter = iter.FindChild (objName);
		}
		return iter.gameObject;
	}

	private T GetComponentAtPath<T>(string path)
	{
		return GetObjectAtPath(path).GetComponent<T>();
	}
}
