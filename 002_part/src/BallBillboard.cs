/*
 * Serializable entry tying a ball type to a billboard prefab and trail colour.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BallBillboard {
  public BallGame.BBallType ballType;
  public GameObject prefab;
  public Color trailColor = Color.white;
}
