/*
 * Holds inspector settings for building a sprocket wheel and its arm, plus a small record of a
 * radius and an angle range. Neither type has methods, so both only store values that Unity saves
 * and shows in the inspector.
 */
using UnityEngine;

namespace RenveVex.PTS
{
    /// <summary>
    /// Marked serializable so that Unity saves and displays its fields when it is used as a field
    /// of a component.
    /// </summary>
    [System.Serializable]
    public class CreatingScrollTrackInfo
    {
        public float radius;
        public float startAngle;
        public float endAngle;
    }
    /// <summary>
    /// The field initializers give the defaults for a newly added component, and values saved in
    /// the scene or prefab replace them.
    /// </summary>
    public class PTS_Create_SprocketWheel_CS : MonoBehaviour
    {
        // アームの間隔
        public float Arm_Distance = 2.2f;
        // アームの長さ
        public float Arm_Length = 0.15f;
        // アームの角度
        public float Arm_Angle = 60;
        // アームのマテリアルの数
        public int Arm_Materials_Num = 1;
        public bool Static_Flag = false;
        // 転輪を生成する間隔
        public float Wheel_Distance = 2.7f;
        // 転輪の質量
        public float Wheel_Mass = 200;
        // 転輪の半径
        public float Wheel_Radius = 0.375f;
        // 半径のオフセット
        public float Radius_Offset;
        public bool Invisible_Physics_Wheel;
        // 転輪のマテリアルの数
        public int Wheel_Materials_Num = 1;
        // アームを作るか否か
        public bool Arm_Flag;
        // アームのメッシュ
        public Mesh Arm_L_Mesh;
        public Mesh Arm_R_Mesh;
        // アームのマテリアル配列
        public Material[] Arm_Materials;
        // アームの左右マテリアル
        public Material Arm_L_Material;
        public Material Arm_R_Material;
        // 駆動輪にするか否か
        public bool Drive_Wheel = true;
        // 駆動輪を小さくするか否か
        public bool Wheel_Resize = true;
        // 駆動輪を小さくする際のサイズ
        public float ScaleDown_Size = 0.5f;
        public float Return_Speed = 0.05f;
        // コライダのマテリアル
        public PhysicMaterial Collider_Material;
        // 転輪のメッシュ
        public Mesh Wheel_Mesh;
        // 転輪のマテリアル配列
        public Material[] Wheel_Materials;
        // 転輪のマテリアル
        public Material Wheel_Material;
    }
}
