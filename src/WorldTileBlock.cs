using System.Collections.Generic;
using BombIt;
using Pooling;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class WorldTileBlock : MonoBehaviour, Pooling.IGenericPoolElement
{
	public static Dictionary<string, WorldTileBlock> blockInstances = new Dictionary<string, WorldTileBlock>();
    
    /// <summary>
	/// The start point of the block where it connects with the previous one.
	/// </summary>
	public Transform StartPoint;
	
	/// <summary>
	/// The end point of the block, where it connects with the next one.
	/// </summary>
	public Transform EndPoint;

	/// <summary>
	/// A negative value means TryFixName reads the index from the object name.
	/// </summary>
	public int WorldIndex = -1;

	public int TileIndex = -1;

	/// <summary>
	/// Action that will be invoked on this tile generation.
	/// </summary>
	public System.Action OnGenerate;

	[SerializeField]
	List<MeshFilter> indestructableGeometry = new List<MeshFilter>();

	[SerializeField]
	List<MeshFilter> destructableGeometry = new List<MeshFilter>();

	[SerializeField]
	private Material material;

	private static Material sharedMaterial;

	internal string WorldName
	{
		// For "W01T03" this gives "W01".
		get { return name.Split('T')[0]; }
	}

	internal string ZoneName
	{
		// For "W01T03" this gives "03". A name without 'T' throws IndexOutOfRangeException.
		get { return name.Split('T')[1]; }
	}
	
	private void OnValidate()
	{
		// The lists are rebuilt from the children on every validation, so clearing first avoids
		// duplicates.
		ClearGeometry();

		List<MeshFilter> childList = new List<MeshFilter>();
		childList.AddRange(GetComponentsInChildren<MeshFilter>());

		foreach (MeshFilter mf in childList)
		{
			// A child named with "nonDestr" gets a MeshCollider and Indestructable. Every other
			// child gets a BoxCollider and Obstacle.
			if(mf.gameObject.transform.name.Contains("nonDestr"))
				MarkIndestructable(mf);
			else
				MarkDestructable(mf);
		}

		TryFixName();

		// Применить общий материал ко всем мешрендерерам в дочерних объектах
		if (material != null)
			sharedMaterial = material;
		// The material is static, so the last tile with one set also paints tiles that have none.
		if (sharedMaterial != null)
		{
			foreach (MeshRenderer mr in GetComponentsInChildren<MeshRenderer>())
			{
				mr.material = sharedMaterial;
			}
		}
	}

	private void TryFixName()
	{
		// Names are parsed only when an index is negative. "W01T03" gives 1 and 3, and non-digit
		// text makes int.Parse throw.
		WorldIndex = WorldIndex >= 0 ? WorldIndex : int.Parse(WorldName.Split('W')[1]);
		TileIndex = TileIndex >= 0 ? TileIndex : int.Parse(ZoneName);

		// Normalises to two digits, so "W1T3" becomes "W01T03".
		name = string.Format("W{0:D2}T{1:D2}",WorldIndex, TileIndex);
	}

	private void MarkDestructable(MeshFilter mf)
	{
		destructableGeometry.Add(mf);

		// Components are added only when missing, so repeated validation never stacks them.
		if (mf.GetComponent<BoxCollider>() == null)
			mf.gameObject.AddComponent<BoxCollider>();

		if (mf.GetComponent<Obstacle>() == null)
			mf.gameObject.AddComponent<Obstacle>();
	}

	private void MarkIndestructable(MeshFilter mf)
	{
		indestructableGeometry.Add(mf);
		if (mf.GetComponent<MeshCollider>() == null)
			mf.gameObject.AddComponent<MeshCollider>();

		if (mf.GetComponent<Indestructable>() == null)
			mf.gameObject.AddComponent<Indestructable>();
	}

	private void ClearGeometry()
	{
		indestructableGeometry.Clear();
		destructableGeometry.Clear();
	}

	/// <summary>
	/// Gets the distance from pivot to start.
	/// </summary>
	/// <value>The distance from pivot to start.</value>
	public float GetDistanceFromPivotToStart
	{
		// Uses magnitude, so the result has no sign and does not say which side the point is on.
		get { return (StartPoint.transform.position - transform.position).magnitude; }
	}

	/// <summary>
	/// Gets the distance from pivot to end.
	/// </summary>
	/// <value>The distance from pivot to end.</value>
	public float GetDistanceFromPivotToEnd
	{
		get { return (EndPoint.transform.position - transform.position).magnitude; }
	}

	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name
	{
		get { return string.Format("W{0:D2}T{1:D2}", WorldIndex, TileIndex); }
	}

	static List<GameObject> _hiddenObjects = new List<GameObject>();

	internal static void HideObject(GameObject gameObject)
	{
		gameObject.SetActive(false);
		// The list is static and shared by all tiles, so ShowHidden reactivates objects hidden by
		// any of them.
		_hiddenObjects.Add(gameObject);
	}

	internal static void ShowHidden()
	{
		_hiddenObjects.ForEach(f =>
		{
			f.SetActive(true);
		});
		// Clearing the list means each hidden object is reactivated only once.
		_hiddenObjects.Clear();
	}

	public int PoolRef { get; set; }
	Transform Pooling.IGenericPoolElement.transform { get => transform; }

	bool _isAvailable;
	public bool IsAvailable => _isAvailable;

    public void Commission()
    {
        gameObject.SetActive(true);
    }

    public void Decommission()
    {
        gameObject.SetActive(false);
        this.ReturnToPool();
    }
}
