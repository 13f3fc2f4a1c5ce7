/*
 * Keeps a list of ints as a ring, with a movable head index and a count of shown items that pick
 * out a window on it. Index math wraps by adding Length and taking % Length, so it needs at least
 * one item: on an empty list % Length throws DivideByZeroException.
 */
using System.Collections.Generic;
using UnityEngine;

public class CircleQueue
{
  private int _showhead = 0;
  private int _showItemsNum = 0;

  public int ShowHead {
    get {
      return _showhead;
    }
    set {
      _showhead = value;
    }
  }
  public int ShowItemsNum {
    get {
      return _showItemsNum;
    }
    set {
      _showItemsNum = value;
    }
  }
  public int ShowTail {
    get {
      // Last shown slot, wrapping: head 5, 3 shown items and Length 7 give (5+2+7)%7 = 0.
      return (_showhead + _showItemsNum-1 + Length) % Length;
    }
  }
  public int Length {
    get {return _queue.Count;}
  }

  private List<int> _queue = new List<int>();

  public CircleQueue() { }
  
  public void AddItem(int item) {
    _queue.Add(item);
  }

  public void AddItemAt(int index, int item) {
    int realIndex = (index + Length) % Length;
    // An index that wraps to 0 appends at the end, which in the ring sits just before slot 0.
    if (realIndex == 0) {
      _queue.Add(item);
    } else {
      _queue.Insert(realIndex, item);
    }
  }
  public void SetItemAt(int index, int item) {
    int realIndex = (index + Length) % Length;
    _queue[realIndex] = item;
  }

  public int GetItemFromStart(int idx) {
    return _queue[idx];
  }

  // idx = 0 : GetShowHeadItem
  // idx = ShowItemsNum-1 : GetShowTailItem
  public int GetItemFromShowHead(int idx) {
    int realIndex = (_showhead + idx + Length) % Length;
    return _queue[realIndex];
  }

  public void MoveForward() {
    _showhead = (_showhead - 1 + Length) % Length;
  }
  public void MoveBackward() {
    _showhead = (_showhead + 1 + Length) % Length;
  }

  public int GetShowHeadItem() {
    return  _queue[ShowHead];
  }
  public int GetShowTailItem() {
    return  _queue[ShowTail];
  }
  public void Clear() {
    _queue.Clear();
    _showhead = 0;
  }
}
