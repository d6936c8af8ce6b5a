using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using RalteNex;

using Object = UnityEngine.Object;

public class Field : MonoBehaviour
{
	/// <summary>
	/// Public field massive.
	/// </summary>
	/// <value>
	/// The tiles.
	/// </value>
	public FieldTile[,] tiles { get; private set; }

	public int tilesWidth { get; private set; }
	public int tilesHeight { get; private set; }

	#region Инициализация

	private void Awake()
	{
		Init(false);
		if (pregenerated)
		{
			AttachPregeneratedTiles();
		}
		else
		{
			GenerateTiles();
		}
	}

	/// <summary>
	/// Init the specified editor.
	/// Нужна, чтоб разделить логику инициализции как во время работы, так и в редакторе.
	/// </summary>
	/// <param name="editor">If set to <c>true</c> editor.</param>
	public void Init(bool editor)
	{
		if (!editor)
		{
			if (initialized) return;
			initialized = true;
		}

		tilesWidth = columns + (rows - 1) / 2;
		tilesHeight = rows;

		tiles = new FieldTile[tilesWidth, tilesHeight];

		offset = new Vector2(0.5f * tileWidth, 0.5f * (tileHeight + tileThickness));
		//Длина крышечки - это половина высоты клеточки минус её толщина.
		capHeight = 0.5f * (tileHeight - tileThickness);
		//Проекция - отношение высоты крышечки к сдвигу по горизонтали
		projection = capHeight / offset.x;
		var pos = transform.position;
		start = new Vector3(pos.x - offset.x * (columns - 1), pos.y - 0.5f * offset.y * (rows - 1), pos.z);
	} 

	/// <summary>
	/// Генерирует клетки поля из префаба и позиционирует их в рамках поля.
	/// </summary>
	public void GenerateTiles()
	{
		float posY = start.y;
		for (int j = 0; j < rows; j++)
		{
			var wrapTilesX = columns;
			var posX = start.x;
			if (j % 2 == 0)
			{
				wrapTilesX--;
				posX += offset.x;
			}
			for (int i = 0; i < wrapTilesX; i++)
			{
				var newTile = (GameObject) Instantiate(tilePrototype, new Vector3(posX, posY, start.z), Quaternion.identity);
				newTile.transform.parent = transform;
				var tile = newTile.GetComponent<FieldTile>();
				tile.tileY = j;
				tile.tileX = (i + j / 2);
				tiles[tile.tileX, tile.tileY] = tile;
				tile.field = this;
				posX += tileWidth;
			}
			posY += offset.y;
		}
	}

	public void AssignStacks()
	{
		var stacks = FindObjectsOfType(typeof(CreatureStack));
		foreach (CreatureStack stack in stacks)
		{
			if (stack.player == null)
			{
				Destroy(stack.gameObject);
				continue;
			}

			var pos = stack.transform.position;
			var index = GetTileIndexAtPosition(new Vector2(pos.x, pos.y));
			var tile = GetTileAtIndex(index.x, index.y);
			if (tile == null || !tile.IsFreeFor(stack))
			{
				Destroy(stack.gameObject);
				continue;
			}

			AssignStackToTile(stack, tile);
		}
	}

	public void AssignStackToTile(CreatureStack stack, FieldTile tile)
	{
		var newPos = tile.transform.position;
		newPos.z = 45.0f;
		newPos.x = Mathf.Round(newPos.x);
		newPos.y = Mathf.Round(newPos.y);
		stack.transform.position = newPos;
		stack.creature.SetZ(GetZForY(newPos.y));
		tile.creature = stack;
		stack.tiles.Clear();
		stack.tiles.Add(tile);
	}

	public void AssignPlaceables(Transform container)
	{
		var placeables = container.GetComponentsInChildren<Placeable>();
		if (placeables.Length == 0) return;

		var tempOffsets = new List<IntVector2>(2);
		foreach (var placeable in placeables)
		{
			tempOffsets.Clear();
			AssignPlaceable(placeable, GetTileAtPosition((Vector2)placeable.transform.position), tempOffsets);
		}
	}

	public void AssignPlaceable(Placeable placeable, FieldTile tile)
	{
		AssignPlaceable(placeable, tile, new List<IntVector2>(2));
	}

	void AssignPlaceable(Placeable placeable, FieldTile tile, List<IntVector2> offsetsCache)
	{
		if (tile == null) return;

		placeable.transform.position = tile.field.GetPositionAtIndex(tile.tileX, tile.tileY);

		placeable.FillOccupiedTiles(offsetsCache);
		var tileIndex = tile.index;
		for (int i = 0; i < offsetsCache.Count; ++i)
		{
			var newTile = GetTileAtIndex(tileIndex + offsetsCache[i]);
			if (newTile == null) continue;
			newTile.AttachPlaceable(placeable);
		}
	}

	/// <summary>
	/// Привязывает к полю клетки, заранее созданные в сцене.
	/// </summary>
	public void AttachPregeneratedTiles()
	{
		var pregeneratedTiles = GetComponentsInChildren<FieldTile>(); 
		foreach (var tile in pregeneratedTiles)
		{
			if (tile.tileY < 0 || tile.tileY >= tilesHeight ||
				tile.tileX < 0 || tile.tileX >= tilesWidth)
			{
				Destroy(tile.gameObject);
				continue;
			}

			if (tiles[tile.tileX, tile.tileY] != null)
			{
				Destroy(tile.gameObject);
				continue;
			}

			tiles[tile.tileX, tile.tileY] = tile;
			tile.field = this;
		}
	}
	#endregion
	#region Параметры поля

	private Vector3 start;

	private Vector2 offset;

	/// <summary>
	/// Ширина клетки.
	/// </summary>
	public float tileWidth;

	/// <summary>
	/// Высота клетки
	/// </summary>
	public float tileHeight;

	/// <summary>
	/// Добавленная к высоте толщина нижней части ромба.
	/// </summary>
	public float tileThickness;

	/// <summary>
	/// Количество строк.
	/// </summary>
	public int rows;

	/// <summary>
	/// Количество столбцов.
	/// </summary>
	public int columns;

	/// <summary>
	/// Расстояние, которое должен пролететь предыдущий всплывающий объект, прежде чем появится следующий.
	/// </summary>
	public float newFlyoutDistance;

	/// <summary>
	/// Высота появления всплывающих объектов над клеткой.
	/// </summary>
	public float newFlyoutHeight;

	/// <summary>
	/// Смещение индикаторов эффекта действия по вертикали.
	/// </summary>
	public float indicatorYStep;

	/// <summary>
	/// Префаб клетки.
	/// </summary>
	public GameObject tilePrototype;

	/// <summary>
	/// Клетки поля созданы заранее в сцене.
	/// </summary>
	public bool pregenerated;

	/// <summary>
	/// Приватный признак, что случилась инициализация поля в Awake.
	/// </summary>
	private bool initialized;
	/// <summary>
	/// Длина крышечки - это половина высоты клеточки минус её толщина.
	/// </summary>
	private float capHeight;
	/// <summary>
	/// Проекция - отношение высоты крышечки к сдвигу по горизонтали
	/// </summary>
	private float projection;

	private FieldTile selectedTile;
	#endregion

	#region Редакторские фичи
	[Conditional("UNITY_EDITOR")]
	public void ClearDebug()
	{
		for (int x = 0; x < tilesWidth; ++x)
		{
			for (int y = 0; y < tilesHeight; ++y)
			{
				var tile = tiles[x, y];
				if (tile == null) continue;
			}
		}
	}

	public void GenerateTilesForEditor(Func<Object, Object> instantiatePrefab)
	{
		float posY = start.y;
		for (var j = 0; j < rows; j++)
		{
			var wrapTilesX = columns;
			var posX = start.x;
			if (j % 2 == 0)
			{
				wrapTilesX--;
				posX += offset.x;
			}
			for (var i = 0; i < wrapTilesX; i++)
			{
				var newTile = instantiatePrefab(tilePrototype) as GameObject;
				newTile.transform.position = new Vector3(posX, posY, start.z);
				newTile.transform.parent = transform;
				var tile = newTile.GetComponent<FieldTile>();
				tile.tileY = j;
				tile.tileX = (i + j / 2);
				newTile.name = "Tile(" + tile.tileY + ", " + tile.tileX + ")";
				posX += tileWidth;
			}
			posY += offset.y;
		}
	}
	#endregion

	#region Координатная-геометрия и Z-buffer(приватные методы и статические методы)

	private static IntVector2 ConvertToDiagonal(int x, int y)
	{
		return new IntVector2(x + y / 2, y);
	}

	private static IntVector2 ConvertFromDiagonal(int x, int y)
	{
		return new IntVector2(x - y / 2, y);
	}
	#endregion

	#region Координаты Z и Y
	/// <summary>
	/// Составляет Z-координату по Y
	/// </summary>
	/// <param name="y">Y-координата</param>
	/// <returns>Z-координата по Y</returns>
	public float GetZForY(float y)
	{
		return 120.0f - 10.0f*(rows - 1 - (y - start.y)/offset.y);
	}
	#endregion

	#region Визуализатионные штучки
	private void OnDrawGizmos()
	{
		var o = new Vector2(0.5f * tileWidth, 0.5f * (tileHeight + tileThickness));
		var f = new Vector2(-o.x * (columns - 1), 0.5f * o.y * (rows - 1));
		var r = new Rect(f.x - o.x, f.y + 0.5f * tileHeight, columns * tileWidth, (rows - 1) * o.y + tileHeight);
		
		Gizmos.matrix = transform.localToWorldMatrix;

		Gizmos.color = Color.black;
		Gizmos.DrawLine(new Vector3(r.x, r.y), new Vector3(r.x + r.width, r.y));
		Gizmos.DrawLine(new Vector3(r.x, r.y - r.height), new Vector3(r.x + r.width, r.y - r.height));
		Gizmos.DrawLine(new Vector3(r.x, r.y), new Vector3(r.x, r.y - r.height));
		Gizmos.DrawLine(new Vector3(r.x + r.width, r.y), new Vector3(r.x + r.width, r.y - r.height));

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(new Vector3(-0.5f * tileWidth, 0f), new Vector3(0.5f * tileWidth, 0f));
		Gizmos.DrawLine(new Vector3(0f, -0.5f * tileHeight), new Vector3(0f, 0.5f * tileHeight));
		Gizmos.DrawLine(new Vector3(-0.5f * tileWidth, -0.5f * tileThickness), new Vector3(-0.5f * tileWidth, 0.5f * tileThickness));
		Gizmos.DrawLine(new Vector3(0.5f * tileWidth, -0.5f * tileThickness), new Vector3(0.5f * tileWidth, 0.5f * tileThickness));

		Gizmos.color = Color.red;
	}
	#endregion
	#region Доступ к клеткам из клиентского кода(публичные методы)

	/// <summary>
	/// Возвращает ссылку на клетку в двумерном массиве по XY-координатам места на поле, в которую попали.
	/// </summary>
	/// <param name="pos">Позиция на поле.</param>
	/// <returns>The tile at index.</returns>
	public FieldTile GetTileAtPosition(Vector2 pos)
	{
		var index = GetTileIndexAtPosition(pos);
		return GetTileAtIndex(index.x, index.y);
	}

	public FieldTile GetTileAtIndex(IntVector2 p)
	{
		return GetTileAtIndex(p.x, p.y);
	}

	public FieldTile GetTileAtIndex(int x, int y)
	{
		if (x < 0 || x >= tilesWidth || y < 0 || y >= tilesHeight) return null;
		return tiles[x, y];
	}

	public Vector3 GetPositionAtIndex(int x, int y)
	{
		var diagonal = ConvertFromDiagonal(x, y);
		var newpos = new Vector3(start.x + tileWidth * diagonal.x, start.y + offset.y * diagonal.y);
		if (diagonal.y % 2 == 0) newpos.x += offset.x;
		newpos.z = GetZForY(newpos.y);
		newpos.x = Mathf.Round(newpos.x);
		newpos.y = Mathf.Round(newpos.y);
		return newpos;
	}

	public IntVector2 GetTileIndexAtPosition(Vector2 pos)
	{
		float basicRowYCoordinate = start.y - 0.5f * tileHeight;
		float yshift = pos.y - basicRowYCoordinate;
		int row = Mathf.FloorToInt(yshift / offset.y);
		float yoffset = yshift - row * offset.y;
		float basicColBottomXCoordinate = start.x;
		if (row % 2 != 0) basicColBottomXCoordinate -= offset.x;
		float xshift = pos.x - basicColBottomXCoordinate;
		int col = Mathf.FloorToInt(xshift / tileWidth);
		float xoffset = xshift - col * tileWidth;
		if (yoffset > capHeight)
		{
			//зона нижнего ромба
			return ConvertToDiagonal(col, row);
		}
		if (xoffset < offset.x)
		{
			//зона левого ромба
			float limY = (offset.x - xoffset) * projection;
			if (yoffset < limY)
			{
				//нижняя часть
				return ConvertToDiagonal((row % 2 == 0) ? col : col - 1, row - 1);
			}
			//верхняя часть
			return ConvertToDiagonal(col, row);
		}
		//зона правого ромба
		float limY2 = (xoffset - offset.x) * projection;
		if (yoffset < limY2)
		{
			//нижняя часть
			return ConvertToDiagonal((row % 2 == 0) ? col + 1 : col, row - 1);
		}
		//верхняя часть
		return ConvertToDiagonal(col, row);
	}
	#endregion
}
