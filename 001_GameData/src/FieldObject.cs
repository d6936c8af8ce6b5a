using System.Collections.Generic;
using UnityEngine;
using RalteNex;

/// <summary>
/// Объект, располагающийся на клетках поля.
/// По умолчанию объект занимает одну клетку.
/// </summary>
public class FieldObject : MonoBehaviour
{
	private List<FieldTile> _tiles;

	/// <summary>
	/// Клетка, на которой находится объект.
	/// </summary>
	/// <value>
	/// Клетка, на которой находится объект. Возвращает null, если список клеток пуст.
	/// </value>
	public FieldTile tile
	{
		get	{ return _tiles != null && _tiles.Count > 0 ? _tiles[0] : null; }
	}
	/// <summary>
	/// Список клеток, занимаемых объектом.
	/// </summary>
	/// <value>
	/// Список клеток, занимаемых объектом.
	/// </value>
	public List<FieldTile> tiles
	{
		get { return _tiles ?? (_tiles = new List<FieldTile>(1)); }
	}

	/// <summary>
	/// Можно ли пройти сквозь объект, даже если он занимает клетку.
	/// </summary>
	/// <value><c>true</c> если позволяет; иначе, <c>false</c>.</value>
	protected virtual bool canBePassedThrough
	{
		get { return false; }
	}

	/// <summary>
	/// Не мешает ли объект занять клетку, на которой он находится.
	/// </summary>
	/// <value><c>true</c> если разрешено;<c>false</c> если запрещено</value>
	public virtual bool isPassable
	{
		get { return true; }
	}
	/// <summary>
	/// Можно ли пройти сквозь объект.
	/// </summary>
	/// <value><c>true</c> если разрешено; иначе, <c>false</c>.</value>
	public bool isPassableThrough
	{
		get { return isPassable || canBePassedThrough; }
	}

	/// <summary>
	/// Заполняет список смещениями клеток, которые занимает объект, относительно его основной клетки.
	/// </summary>
	/// <param name="target">Список, в который добавляются смещения клеток.
	/// </param>
	public virtual void FillOccupiedTiles(List<IntVector2> target)
	{
		target.Add(IntVector2.zero);
	}
}
