using System;
using System.Collections.Generic;
using UnityEngine;

namespace BallGame
{
   public class BShotType
   {
      /// <summary>
      /// Shot kinds used in BInput.shotType; count is the number of kinds.
      /// </summary>
      public const int straight = 0;
      public const int masse = 1;
      public const int count = 2;
   };

   public class BRenderType
   {
      public const int none = 0;
      public const int billboard = 1;
      public const int mesh = 2;
   };

   /// <summary>
   /// Player inputs: these update from an abstract input state controlled by a mapping object.
   /// </summary>

   public class BInput
   {
      /// <summary>
      /// Current mode of shooting. Straight or masse.
      /// </summary>
      public int shotType;

      /// <summary>
      /// True if we are trying to shoot.
      /// </summary>
      public bool shoot;

      /// <summary>
      /// Toggle grabbing the ball to steer it.
      /// </summary>

      public bool ballGrab;

      /// <summary>
      /// True if we want the target line
      /// </summary>
      public bool targetLineOn;

      /// <summary>
      /// If set, we're looking through the ball's eye.
      /// </summary>
      public int renderType;

      /// <summary>
      /// Current strikeMeter value.
      /// </summary>
      public float power;

      /// <summary>
      /// target zoom. 0: zoomed in, 1: zoomed out
      /// </summary>
      public float zoom;

      /// <summary>
      /// rotation direction for a ball's eye
      /// </summary>
      public float ballViewTilt;

      /// <summary>
      /// Direction for ball view.
      /// </summary>
      public Vector2 ballViewDirection = new Vector2(1,0);

      /// <summary>
      /// desired position of moveable ball
      /// </summary>
      public Vector2 moveBallPos = Vector2.zero;

      /// <summary>
      /// The ball to zoom into.
      /// </summary>

      public BBall zoomBall;

      /// <summary>
      /// The ball we are gonna move next
      /// </summary>
      public BBall moveBall;

      /// <summary>
      /// Request to change the camera mode (CameraInput.code)
      /// </summary>
      public int changeCamera;

      /// <summary>
      /// Requestor response
      /// </summary>
      public bool requestorOkay;

      /// <summary>
      /// Requestor response
      /// </summary>
      public bool requestorCancel;

      /// <summary>
      /// Y position to strike the ball
      /// </summary>
      public Vector2 strikePosition = Vector2.zero;

      /// <summary>
      /// Angle for spinny balls
      /// </summary>
      public float spinAngle;

      /// <summary>
      /// How hard we're spinning
      /// </summary>
      public float spinStrength;

      /// <summary>
      /// Puts every input back to its defaults, with a zoomed-in view, full power and the view
      /// facing +x.
      /// </summary>
      public void reset()
      {
         shotType = BShotType.straight;
         ballGrab = false;
         targetLineOn = false;
         shoot = false;
         // Power starts at 1, the full strike value, not 0.
         power = 1;
         ballViewTilt = 0;
         ballViewDirection = new Vector2(1,0);
         moveBallPos = Vector2.zero;
         zoomBall = null;
         moveBall = null;
         // -1 means no camera change is requested.
         changeCamera = -1;
         zoom = 0.0f;

         renderType = BRenderType.none;
         requestorOkay = false;
         requestorCancel = false;
         strikePosition = Vector2.zero;
         spinAngle = 0;
         spinStrength = 0;
      }
   }

   /// <summary>
   /// Transform for the visual rep for an input
   /// </summary>
   public class BInputArrows
   {
      public DalviLin.XTransform transform = new DalviLin.XTransform();
      public Vector3 scale;
   }
   //==================
   /// <summary>
   /// An arc mark meant to track the input
   /// </summary>
   public class BMarkArc
   {
      public string name;

      /// <summary>
      /// Center of the arc
      /// </summary>
      public Vector2 center;

      /// <summary>
      /// Starting point, is used to define radius and orientation
      /// </summary>

      public Vector2 start;

      /// <summary>
      /// In radians
      /// </summary>

      public float angle;

      /// <summary>
      /// Hit test for a point inside the sector; the radius is the distance from center to start,
      /// so a point exactly on the rim still counts as inside.
      /// </summary>
      public bool isInside(Vector2 v)
      {
         var dv = v-center;
         var rr = dv.magnitude;
         var diff = start-center;
         var R = diff.magnitude;
         if (rr>R)
         {
            return false;
         }

         // Divides by R, so start must differ from center; if they coincide, R is zero and the
         // normalised axis becomes NaN or infinite.
         var n0 = diff * (1.0f/R);
         // n1 is n0 turned a quarter turn clockwise, so the sweep of angle runs clockwise from
         // start, not counter-clockwise.
         var n1 = new Vector2(n0.y, -n0.x);

         // The Vector2 arguments widen to Vector3 with z = 0, so the result matches a 2D dot
         // product.
         var x = Vector3.Dot(dv, n0);
         var y = Vector3.Dot(dv, n1);

         // Atan2 gives a value in -PI..PI, so an angle above PI cannot be reached. Example: a
         // point a quarter turn clockwise from start gives a = PI/2, which is inside when angle >=
         // PI/2. A negative angle matches nothing.
         var a = Mathf.Atan2(y,x);
         return (a>=0 && a<=angle);
      }
   };

   public class BMarkLine
   {
      public string name;

      public Vector2 v0;
      public Vector2 v1;
   };

   public class BMesh
   {
      public List<Vector3> pts = new List<Vector3>();
      /// <summary>
      /// Indices into pts, three per triangle.
      /// </summary>
      public List<int> triangles = new List<int>();
   };

   public class BMetricHead
   {
      /// <summary>
      /// The last rules for the headers
      /// </summary>
      public int winnerId;
      public int rules;
      /// <summary>
      /// Two slots, one for each player; index i here matches values[i] in each BMetric.
      /// </summary>
      public int[] playerId = new int[2];
      public List<BMetric> metrics = new List<BMetric>();
   };

   public class BMetric
   {
      public string name;
      /// <summary>
      /// One value per player, in the same order as BMetricHead.playerId.
      /// </summary>
      public int[] values = new int[2];
   };

   //========
#region ------------------------------EFFECTS----------------
   public class BEffect
   {
      public DalviLin.XTransform transform = new DalviLin.XTransform();
   }

   /// <summary>
   /// Effect that goes when a ball is potted
   /// </summary>
   public class BEffectPocket : BEffect
   {
      public enum Type
      {
         badPocket,
         goodPocket
      };

      public Type type =  Type.goodPocket;

   }

   public class BEffectBallBallCollision : BEffect
   {
      public BBallType a;
      public BBallType b;

   }
#endregion
}
