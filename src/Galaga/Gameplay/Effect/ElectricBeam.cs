/*
 * Stretches a set of meshes between two transforms given by SetTransforms and scrolls a texture
 * along them. In Awake, each mesh's UVs are squeezed into a strip uvWidthOnPlane wide and shifted
 * by the mesh's index. Every renderer is also given the first renderer's material instance, so one
 * SetTextureOffset and SetTextureScale call in Update drives all of them. Update places the object
 * at the start, aims it at the end, sets its local z scale to the distance between them and tiles
 * the texture to match. Update does nothing until both transforms are set.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Effect
{
  public class ElectricBeam : MonoBehaviour
  {
    
    private Transform startTransform;
    private Transform endTransform;
    
    
    [SerializeField]
    private MeshFilter[] meshFilters;

    private Material material;
    
    private float xUVOffset = 0.0f;
    
    [SerializeField]
    float uvWidthOnPlane = 0.25f;
    
    [SerializeField]
    float uvScrollSpeed = 1.0f;
    
    private Vector3 localScale = Vector3.one;
    
    void Awake()
    {
        InitializeUVs();
        InitializeMaterials();
        // Keeps the scale from the scene; x and y stay as found and Update overwrites only z.
        localScale = base.transform.localScale;
    }

    private void InitializeUVs()
    {
        MeshFilter meshFilter = null;
        for ( int i = 0; i < this.meshFilters.Length; i++ ) 
        {
            meshFilter = this.meshFilters[i];
                                                     
            // Mesh.uv returns a copy of the array, so the edited array has to be assigned back for
            // the change to take effect.
            Vector2[] uvs = meshFilter.mesh.uv;
            // With width 0.25, a u of 0 to 1 on mesh 0 maps to 0 to 0.25, on mesh 1 to 0.25 to
            // 0.5, and on mesh 2 to 0.5 to 0.75.
            ChangeUVs( uvs, this.uvWidthOnPlane * i );
            meshFilter.mesh.uv = uvs;
        }
    }
    
    private void ChangeUVs(Vector2[] uvs, float xOffset)
    {
    	for (int i = 0; i < uvs.Length; i++)
    	{
    		uvs[i].x = (uvs[i].x * uvWidthOnPlane) + xOffset;
    	}
    }
    
    
    private void InitializeMaterials()
    {
        for (int i = 0; i < this.meshFilters.Length; i++) 
        {
            MeshRenderer mr = this.meshFilters[i].GetComponent<MeshRenderer>();
            
            if ( i == 0 )
            {
                // Renderer.material creates an instance for the first renderer, and the others
                // share that same instance.
                this.material = mr.material;
            }
            else
            {
                mr.material = material;
            }
        }
    }

    public void SetTransforms(Transform startTransform, Transform endTransform)
    {
        this.startTransform = startTransform;
        this.endTransform = endTransform;
    }
    
    public void Update()
    {
        if (startTransform == null || endTransform == null)
            return;
        
        xUVOffset += (Time.deltaTime * uvScrollSpeed);
        // Keeps the offset within 0 to 1; for example, 1.05 becomes 0.05.
        if (xUVOffset > 1.0f)
            xUVOffset--;

        transform.position = startTransform.position;
        
        // LookAt points local +z at the end, and that is the axis the distance scale below
        // stretches.
        transform.LookAt(endTransform);
                                    
        float distance = Vector3.Distance( startTransform.position, endTransform.position );
        
        this.localScale.z = distance;
        
        transform.localScale = this.localScale;
        
        material.SetTextureOffset("_MainTex", new Vector2(xUVOffset, 0));
        // The texture tiles in step with the length; for example, a distance of 20 with a width of
        // 0.25 gives an x scale of 5.
        material.SetTextureScale("_MainTex", new Vector2(distance * uvWidthOnPlane, 1));
        
    }
}
}
