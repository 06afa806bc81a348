/*
 * Shows a row of ball icons under this object. setList keeps a pool of clones of a hidden prefab,
 * grown or shrunk to the list's length, and then sets each clone's Image sprite. The sprites come
 * from the BallIcons passed to setBallIcons, which has to be called before setList.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BallRack : MonoBehaviour {
    public GameObject ballPrefab;
    BallIcons ballIcons;
    List< GameObject > ballList;
    void Awake() {
        // The prefab stays hidden as a template, and only its clones are switched on. Each clone
        // needs an Image component.
        ballPrefab.SetActive(false);
    }

    public void setList( List<BallGame.BBallType> _list ) {
        if( ballList == null ) {
            ballList = new List<GameObject>();
        }

        while(_list.Count > ballList.Count ) {
            GameObject go = GameObject.Instantiate(ballPrefab);
            ballList.Add(go);
            go.SetActive(true);
        }
        // Extra icons are destroyed from the end, so the clones that remain keep their order. An
        // empty list removes them all.
        while(_list.Count < ballList.Count ) {
            int index = ballList.Count-1;
            GameObject go = ballList[ index ];
            ballList.RemoveAt(index);
            GameObject.DestroyImmediate(go);
        }

        for( int i=0; i<_list.Count; ++i ) {
            BallGame.BBallType ball = _list[i];
            GameObject go = ballList[i];
            Image image = go.GetComponent<Image>();
            image.sprite = ballIcons.get(ball);
            // Reparenting runs on every call, and the new clones are first attached here.
            go.transform.SetParent(gameObject.transform);
        }
    }

    public void setBallIcons( BallIcons _ballIcons ) {
        ballIcons = _ballIcons;
    }
}
