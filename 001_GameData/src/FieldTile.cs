using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using RalteNex;
using UnityEngine;

/// <summary>
/// Клетка игрового поля
/// </summary>	
public class FieldTile : MonoBehaviour
{
	#region Инициализация

	#region Константы
	//Карта описывающая как по акценту подбирать нужный спрайт для него.
	private static string[] accentMap = new []
	{
		string.Empty, //None
		"_move_end", //Selected
		"_move_middle", //Move
		"_move_end", //MoveLast
		"_move_middle", //Enemy
		"_move_middle", //EnemyHalf
		"_move_middle", //Ally
		"_move_middle", //Neutral
		"_move_middle", //Obstacle
		"_move_middle" //Skirmish
	};

	//Карта описывающая как по типу подбирать нужный спрайт для индикатора
	private static string[] indicatorMap = new[]
	{
		string.Empty, //None
		string.Empty, //Selected
		string.Empty, //Move
		string.Empty, //MoveLast
		"target_enemy", //Enemy
		"target_enemy_half", //EnemyHalf
		"target_ally", //Ally
		"target_any", //Neutral
		"target_ally", //Obstacle
		string.Empty //Skirmish
	};

	//Карта описывающая как по типу подбирать нужный спрайт для границы
	private static string[] borderMap = new[]
	{
		string.Empty,
		"plah_hover"
	};
	#endregion
	#endregion

	#region Аккцессоры,Геттеры

	/// <summary>
	/// Объекты, размещённые на клетке
	/// </summary>
	/// <value>объекты, размещённые на клетке (только для чтения)</value>
	public ReadOnlyCollection<Placeable> placeables
	{
		get
		{
			return
				_placeablesReadOnly ?? (_placeablesReadOnly = (_placeables ?? (_placeables = new List<Placeable>(1))).AsReadOnly());
		}
	}

	public CreatureStack creature { get; set; }

	public List<CreatureStack> deadCreatures { get; set; }

	public Field field { get; set; }

	/// <summary>
	/// Координаты этой клетки, в двумерном массиве на поле.
	/// </summary>
	public IntVector2 index
	{
		get { return new IntVector2(tileX, tileY); }
	}
	/// <summary>
	/// Можно ли пройти сквозь эту клетку.
	/// </summary>
	/// <value><c>true</c> если можно; иначе, <c>false</c>.</value>
	public bool isPassableThrough
	{
		get
		{
			if (creature != null) return false;
			if (_placeables == null || _placeables.Count == 0) return true;
			for (int i = _placeables.Count - 1; i >= 0; i--)
				if (!_placeables[i].isPassableThrough) return false;
			return true;
		}
	}
	/// <summary>
	/// Акцент, который лежит на клетке (инкапсуляция набора спрайтов, использование делает её по сути одним спрайтом).
	/// </summary>
	/// <value>The accent.</value>
	public FieldTileAccent accent
	{
		get { return _accent; }
		set
		{
			if (_accent == value) return;
			if (_accent == FieldTileAccent.Selected)
			{
				selected.Stop();
				selected.Clear();
			}
			else if (value == FieldTileAccent.Selected)
			{
				selected.Play();
			}
			_accent = value;
			_sprite.Play(_sprite.startSprite + accentMap[(int) _accent]);
			indicatorSprite.Play(indicatorMap[(int) _accent]);
			SetPulse((int) _accent >= (int)FieldTileAccent.Enemy && (int) _accent < (int)FieldTileAccent.Obstacle);
		}
	}

	/// <summary>
	/// Рамка, отображаемая вокруг клетки.
	/// </summary>
	public FieldTileBorder border
	{
		get { return _border; }
		set
		{
			if (_border == value) return;
			_border = value;
			borderSprite.Play(borderMap[(int) _border]);
		}
	}
	#endregion

	#region Публичные методы
	/// <summary>
	/// Рисует позицию клетки линией цвета переданного по аргументу.
	/// </summary>
	/// <param name="color">Цвет линии.</param>
	[Conditional("UNITY_EDITOR")]
	public void Debug(Color color)
	{
	}
	/// <summary>
	/// Является ли доступная для передвижения, если не учитывать наличие на ней
	/// препятствия в виде объекта указанного по аргументу.
	/// </summary>
	/// <param name="obj">Объект, наличие которого не учитывается при определении
	/// не является ли клетка доступной для передвижения.</param>
	/// <returns><c>True</c> если клетка доступна для передвижения,
	/// <c>false</c> иначе.</returns>
	public bool IsFreeFor(FieldObject obj)
	{
		if (obj != null && obj.tile == this ) return true;
		if (creature != null) return false;
		if (_placeables == null || _placeables.Count == 0) return true;
		for (int i = _placeables.Count - 1; i >= 0; i--)
			if (!_placeables[i].isPassable) return false;
		return true;
	}
	/// <summary>
	/// Свободна ли клетка для указанного существа (не важно кем занята).
	/// </summary>
	/// <param name="creature">Существо для которого проверяется свободность клетки.</param>
	/// <returns><c>true</c> если свободна; иначе, <c>false</c>.</returns>
	public bool IsFreeForCreature(Creature creature)
	{
		return IsFreeFor(null);
	}
	
	/// <summary>
	/// Возвращает итератор клеток, соседних этой.
	/// </summary>
	/// <returns>Итератор.</returns>
	public Enumerator GetEnumerator()
	{
		return new Enumerator(this);
	}

	/// <summary>
	/// Asks the stack to occupy this tile.
	/// </summary>
	/// <param name="stack">Stack.</param>
	public void AttachStack(CreatureStack stack)
	{
		if (stack.tile != null)
		{
			if (stack.tile == this) return;
			stack.tile.creature = null;
		}
		stack.tiles.Clear();
		stack.tiles.Add(this);
		creature = stack;
	}

	/// <summary>
	/// Asks the field object to occupy this tile.
	/// </summary>
	/// <param name="placeable">Field object.</param>
	public void AttachPlaceable(Placeable placeable)
	{
		if (placeable.tiles.Contains(this)) return;
		placeable.tiles.Add(this);
		if (_placeables == null) _placeables = new List<Placeable>(1);
		_placeables.Add(placeable);

		bool hide = false;
		for (int i = _placeables.Count - 1; i >= 0; i--)
			if (_placeables[i].hideTile)
			{
				hide = true;
				break;
			}
		GetComponent<PPSprite>().opacity = hide ? 0.0f : 1.0f;
	}

	/// <summary>
	/// Удаляет объект с клетки.
	/// </summary>
	/// <param name="placeable">Объект, который больше не занимает эту клетку.</param>
	public void DetachPlaceable(Placeable placeable)
	{
		if (placeable == null) return;
		placeable.tiles.Remove(this);
		if (_placeables == null) return;
		_placeables.Remove(placeable);

		bool hide = false;
		for (int i = _placeables.Count - 1; i >= 0; i--)
			if (_placeables[i].hideTile)
			{
				hide = true;
				break;
			}
		GetComponent<PPSprite>().opacity = hide ? 0.0f : 1.0f;
	}

	/// <summary>
	/// Указывает клетке, что поверх нее нужно отрисовать указанный индикатор,
	/// немного смещенный на величину, указанную во втором аргументе.
	/// </summary>
	/// <param name="obj">Индикатор, который должен появится поверх клетки.</param>
	/// <param name="offset"> Смещение индикатора по вертикали..</param>
	public void AddIndicator(FieldTileIndicator obj, float offset)
	{
		var trans = transform;
		var position = trans.position;
		position.z = 40.0f;
		if (_indicators == null) _indicators = new List<FieldTileIndicator>(2);

		for (int i = _indicators.Count - 1; i >= 0; i--)
		{
			if (_indicators[i] != null && !_indicators[i].isReleased) break;
			_indicators.RemoveAt(i);
		}

		int index = -1;
		for (int i = 0; i < _indicators.Count; i++)
		{
			if (_indicators[i] == null || _indicators[i].isReleased)
			{
				index = i;
				_indicators[i] = obj;
				break;
			}
		}
		if (index == -1)
		{
			index = _indicators.Count;
			_indicators.Add(obj);
		}

		offset += index * field.indicatorYStep;

		position.y += offset;

		var objTransform = obj.transform;
		objTransform.parent = trans;
		objTransform.position = position;
	}

	public void AddFlyOut(FlyOut flyout)
	{
		var trans = transform;
		var position = trans.position;
		position.z = field.GetZForY(position.y) - 5;
		position.y += field.newFlyoutHeight;

		var flyoutTransform = flyout.transform;
		flyoutTransform.parent = trans;
		flyoutTransform.position = position;

		if (_lastFlyout == null || _lastFlyout.travelled >= field.newFlyoutDistance)
		{
			_lastFlyout = flyout;
			return;
		}

		flyout.opacityController.opacity = 0.0f;
		flyout.enabled = false;
		if (_flyouts == null) _flyouts = new List<FlyOut>();
		_flyouts.Add(flyout);
	}

	public void AddDeadCreature(CreatureStack stack)
	{
		if (deadCreatures == null) deadCreatures = new List<CreatureStack>(1);
		deadCreatures.Add(stack);

		for (int i = 0; i < deadCreatures.Count; ++i)
			if (i == deadCreatures.Count - 1) deadCreatures[i].creature.isVisible = true;
			else deadCreatures[i].creature.MakeInvisible(true);
	}

	public void RemoveDeadCreature(CreatureStack stack)
	{
		if (deadCreatures == null) return;
		deadCreatures.Remove(stack);

		for (int i = 0; i < deadCreatures.Count; ++i)
			if (i == deadCreatures.Count - 1) deadCreatures[i].creature.isVisible = true;
			else deadCreatures[i].creature.MakeInvisible(true);
	}
	#endregion

	#region Приватные методы

	private void Awake()
	{
		_sprite = GetComponent<PPSprite>();
		_pulsingTransform = indicatorSprite.transform;
	}

	/// <summary>
	/// Обработка состояния клетки каждый кадр.
	/// </summary>
	private void Update()
	{
		if (_flyouts != null && _flyouts.Count > 0)
		{
			if (_lastFlyout == null || _lastFlyout.travelled >= field.newFlyoutDistance)
			{
				_lastFlyout = _flyouts[0];
				_flyouts.RemoveAt(0);
				_lastFlyout.opacityController.opacity = 1.0f;
				_lastFlyout.enabled = true;
			}
		}

		if (_pulsing)
		{
			_pulsingPhase += Time.deltaTime;
			float scaleFactor = 1.0f - 0.08f * Mathf.PingPong(_pulsingPhase, 1.4f) / 1.4f;
			_pulsingTransform.localScale = new Vector3(scaleFactor, scaleFactor, 1.0f);
		}
	}

	private void SetPulse(bool value)
	{
		if (value == _pulsing) return;

		_pulsing = value;
		if (value)
		{
			_pulsingPhase = 0.0f;
		}
		else
		{
			_pulsingTransform.localScale = Vector3.one;
		}
	}

	#endregion

	#region Внутренняя кухня(приватные поля)

	public int tileY; //< Номер строки, к которой принадлежит эта клетка.
	public int tileX; //< Номер столбца, к которому принадлежит эта клетка.

	public PPSprite accentSprite;
	public PPSprite borderSprite;
	public PPSprite indicatorSprite;

	public ParticleReference selected;

	private FieldTileAccent _accent;
	private FieldTileBorder _border;
	private List<FlyOut> _flyouts;
	private List<FieldTileIndicator> _indicators;
	private FlyOut _lastFlyout;
	private List<Placeable> _placeables;
	private ReadOnlyCollection<Placeable> _placeablesReadOnly;
	private PPSprite _sprite;
	private bool _pulsing;
	private float _pulsingPhase;
	private Transform _pulsingTransform;

	#endregion
	#region Класс енумератора

	/// <summary>
	/// Итератор клеток, соседних текущей.
	/// </summary>
	public struct Enumerator : IEnumerator<FieldTile>
	{
		public Enumerator(FieldTile center)
		{
			this.center = center;
			i = -1;
			tile = null;
		}

		private FieldTile center;
		private int i;
		private FieldTile tile;

		object System.Collections.IEnumerator.Current
		{
			get { return tile; }
		}
		/// <summary>
		/// Возвращает следующую клетку.
		/// </summary>
		/// <returns>
		/// Если итератор не истощен - <c>true</c>,
		/// иначе <c>false</c>.
		/// </returns>
		public bool MoveNext()
		{
			while (true)
			{
				i++;
				if (i >= Utilities.DirectionCount) return false;
				tile = center.field.GetTileAtIndex(center.tileX + Utilities.Directions[i].x,
				                                   center.tileY + Utilities.Directions[i].y);
				if (tile != null) return true;
			}
		}
		/// <summary>
		/// Сбрасывает итератор в начало.
		/// </summary>
		public void Reset()
		{
			i = -1;
		}

		/// <summary>
		/// Возвращает клетку, на которую указывает итератор
		/// в данный момент.
		/// </summary>
		/// <value>
		/// Текущая клетка.
		/// </value>
		public FieldTile Current
		{
			get { return tile; }
		}

		/// <summary>
		/// Обнуляет ссылки на объекты, с которыми оперирует
		/// итератор для того, чтобы помочь GC.
		/// </summary>
		public void Dispose()
		{
			tile = null;
			center = null;
		}
	}
	#endregion
}
