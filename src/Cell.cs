/*
 * Grid square filled in by Board: Type reads NONE when no tile is attached, and a pointer click
 * goes to Board.Tap, which decides what the tap does.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Cell : MonoBehaviour, IPointerClickHandler
{
    public Alpha.Point Point;

    public Tile Tile;

    public Board Board;

    public Tile.TYPE Type
    {
        get { return Tile == null ? Tile.TYPE.NONE : Tile.Type; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Board.Tap(this);
    }
}
