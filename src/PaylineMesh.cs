/*
 * Draws the winning line as a strip of quads: CreateMesh places a helper object along each segment
 * between consecutive payline positions, takes four of its vertices per segment and caches them in
 * a static dictionary keyed by the payline string. When a new in-a-row line comes while one is
 * shown, Update lerps the vertices from the old shape to the cached target over
 * _PAYLINE_CHANGE_ANIMATION_TIME; otherwise they are set at once. UVs come from the "payline"
 * sprite of a tk2d collection and the colour is written to every vertex. Start creates the mesh,
 * so it must run before any line is shown.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( MeshRenderer ) )]
[RequireComponent( typeof( MeshFilter ) )]
public class PaylineMesh : PaylineController
{
    public ParticleSystem _ps;
    public MeshFilter _psMeshFilter;
    public MeshFilter _meshFilter;
    public MeshRenderer _meshRenderer;
    /// <summary>
    /// Shared by all instances and keyed by payline string, so each line shape is built once and
    /// reused.
    /// </summary>
    private static Dictionary<string, Vector3[]> _verts = new Dictionary<string, Vector3[]>();
    public Mesh _mesh;
    public int _spriteId;
    public bool _setup;
    public Shader _shader;
    public Vector3 _scale;
    public GameObject _cubeHelper;
    /// <summary>
    /// Rewritten by every CreateMesh; the layout depends only on the segment count.
    /// </summary>
    public static int[] _tris;

    /// <summary>
    /// Set the collection
    /// </summary>
    public tk2dSpriteCollectionData _collection;
    /// <summary>
    /// The setter also refreshes the cached collection instance.
    /// </summary>
    public tk2dSpriteCollectionData _Collection 
    { 
        get
        {
            return _collection;
        }
        set 
        {
            _collection = value;
            _collectionInst = _collection.inst;
        }
    }
    protected tk2dSpriteCollectionData _collectionInst;


    private void InitInstance()
    {
        if ( _collectionInst == null && _collection != null )
        {
            _collectionInst = _collection.inst;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Only an enabled component registers itself as the shared instance and hides the helper.
        if ( enabled ) 
        {
            instance = this;
            _cubeHelper.SetActive( false );
        }
    }

    void Start()
    {
        _mesh = new Mesh();
        _mesh.name = "payline mesh name";
        // DontSave keeps the runtime mesh from being saved with the scene; OnDestroy releases it.
        _mesh.hideFlags = HideFlags.DontSave;

        _meshFilter.sharedMesh = _mesh;

        SetupRenderer();
    }

    private void OnDestroy()
    {
        if(_mesh != null)
        {
            Destroy(_mesh);
            _mesh = null;
        }
    }

    protected override void CreatePayline( PaylineSymbolPositions payline )
    {
        if ( !_verts.ContainsKey( payline._string ) )
        {
            CreateMesh( payline );
        }
    }

    protected override void ShowInARowMatchPayline( PaylineSymbolPositions payline, bool firstLoop, int index  )
    {
        // Tween case: records the current vertices and colour as the start, and Update moves
        // toward the cached target.
        if ( _isPaylineShown )
        {
            _animatingVertChange = true;
            _totalTime = _PAYLINE_CHANGE_ANIMATION_TIME;
            _runTime = 0;
            _targetVerts = _verts[ payline._string ];
            _lastVerts = _mesh.vertices;
            _lastColor = color;
        }
        else
        {
            // Snap case: vertices go in before the colour, because the color setter sizes its
            // array from the vertex count.
            _mesh.vertices = _verts[ payline._string ];
            _mesh.triangles = _tris;
            color = _targetColor;

            _currentVerts = _mesh.vertices;
        }

        ShowPayline();

        // UVs and material are set only while the mesh has no UVs yet; later lines keep those UVs.
        if( _mesh.uv == null || _mesh.uv.Length == 0 )
        {
            UpdateUv( payline );
            InitShader();
        }
    }

    protected override void ShowScatterMatchPayline( PaylineSymbolPositions payline )
    {
        // no free line payline
    }


    private Vector3[] _currentVerts;
    private Vector3[] _lastVerts;
    private Vector3[] _targetVerts;
    private float _totalTime;
    private float _runTime;

    /// <summary>
    /// Set up the mesh renderer
    /// </summary>
    public void SetupRenderer()
    {
        _setup              = true;
        
        InitInstance();

        // Needs a sprite named "payline" in the collection; its id is reused by UpdateUv and
        // InitShader.
        _spriteId           = _collectionInst.GetSpriteIdByName( "payline" );
        _scale              = new Vector3( 1f, 1f, 1f );
    }

    /// <summary>
    /// Update the uv coordinates for the payline
    /// </summary>
    private void UpdateUv ( PaylineSymbolPositions payline )
    {
        tk2dSpriteDefinition spr    = _Collection.inst.spriteDefinitions[ _spriteId ];

        Vector2[] uvs               = new Vector2[ _mesh.vertices.Length ];

        // Sprite UVs go in the order 0, 2, 1, 3 to match the vertex order of CreateMesh; segment 1
        // fills entries 4 to 7.
        for ( int i = 0; i < payline._positions.Length - 1; ++i )
        {
            uvs[ i * 4 + 0 ]        = spr.uvs[ 0 ];
            uvs[ i * 4 + 1 ]        = spr.uvs[ 2 ];
            uvs[ i * 4 + 2 ]        = spr.uvs[ 1 ];
            uvs[ i * 4 + 3 ]        = spr.uvs[ 3 ];
        }

        _mesh.uv = uvs;
    }

    /// <summary>
    /// Set up shader if it is not already set up
    /// </summary>
    private void InitShader()
    {
        // Assigning material only when it differs avoids making a new material instance each time.
        if ( GetComponent<Renderer>().sharedMaterial != _collectionInst.spriteDefinitions[ _spriteId ].materialInst )
        {
            GetComponent<Renderer>().material = _collectionInst.spriteDefinitions[ _spriteId ].materialInst;
        }
    }

    private void Update()
    {
        if ( _animatingVertChange )
        {
            _runTime += Time.deltaTime;

            for ( int i = 0; i < _currentVerts.Length; ++i )
            {
                // t is runTime / totalTime and Vector3.Lerp clamps it to 1, so a frame that
                // overshoots lands exactly on the target; with 0.15 s total, 0.075 s is halfway.
                _currentVerts[ i ] = Vector3.Lerp( _lastVerts[ i ], _targetVerts[ i ], _runTime / _totalTime );
            }

            _mesh.vertices = _currentVerts;

            if ( _runTime >= _totalTime )
            {
                _animatingVertChange = false;
            }
        }
    }

    public Color color
    {
        get
        {
            // Reads the first vertex colour, since every vertex carries the same colour.
            return _mesh.colors[ 0 ];
        }
        set
        {
            Color[] temp = new Color[ _mesh.vertices.Length ];

            for ( int i = 0; i < temp.Length; ++i )
            {
                temp[ i ] = value;
            }

            _mesh.colors = temp;
        }
    }

    protected override void HidePayline()
    {
        base.HidePayline();
        // Also hides the mesh after the base class resets the symbol sprites.
        _meshRenderer.enabled = false;
    }

    protected override void ShowPayline()
    {
        _meshRenderer.enabled = true;
    }

    public void CreateMesh( PaylineSymbolPositions payline )
    {


        MeshFilter cubeMesh = _cubeHelper.GetComponent<MeshFilter>();
        // One quad per segment: 5 positions give 4 segments, 16 vertices and 24 triangle indices.
        Vector3[] vertices = new Vector3[ ( payline._positions.Length - 1 ) * 4 ];
        _tris = new int[ ( vertices.Length / 4 ) * 6 ];

        for ( int i = 0; i < payline._positions.Length - 1; ++i )
        {
            Vector3 currentPosition = payline._positions[ i ];
            Vector3 targetPosition = payline._positions[ i + 1 ];
            float distance = Vector3.Distance( currentPosition, targetPosition );

            _cubeHelper.transform.position = currentPosition;
            // The helper stands at the segment start facing the next point, so its local z runs
            // along the segment.
            _cubeHelper.transform.LookAt( targetPosition, Vector3.up );

            float distanceAdditionalForInAndOut = 2f;
            float positionAdditionalForInAndOut = 0;

            // Inner segments are 2 units longer to overlap their neighbours; the first is shifted
            // 2 forward and the last 2 back. With two positions, the only segment counts as the
            // first.
            if ( i == 0 || i == payline._positions.Length - 2 )
            {
                distanceAdditionalForInAndOut = 0;

                if ( i == 0 )
                {
                    positionAdditionalForInAndOut = 2f;
                }
                else
                {
                    positionAdditionalForInAndOut = -2f;
                }
            }

            _cubeHelper.transform.localScale = new Vector3( _PAYLINE_WIDTH, _PAYLINE_WIDTH, distance + distanceAdditionalForInAndOut );
            // Moves the helper along its own forward axis to the segment midpoint plus the shift
            // above.
            _cubeHelper.transform.Translate( 0, 0, distance / 2f + positionAdditionalForInAndOut, Space.Self );

            // Four fixed vertices of the helper's shared mesh are taken in world space as this
            // segment's quad corners.
            vertices[ i * 4 + 0 ] = _cubeHelper.transform.TransformPoint( cubeMesh.sharedMesh.vertices[ 23 ] );
            vertices[ i * 4 + 1 ] = _cubeHelper.transform.TransformPoint( cubeMesh.sharedMesh.vertices[ 20 ] );
            vertices[ i * 4 + 2 ] = _cubeHelper.transform.TransformPoint( cubeMesh.sharedMesh.vertices[ 21 ] );
            vertices[ i * 4 + 3 ] = _cubeHelper.transform.TransformPoint( cubeMesh.sharedMesh.vertices[ 22 ] );

            // Two triangles per quad, (0, 3, 1) and (2, 3, 0), offset by the segment's first
            // vertex.
            _tris[ i * 6 + 0 ] = i * 4 + 0;
            _tris[ i * 6 + 1 ] = i * 4 + 3;
            _tris[ i * 6 + 2 ] = i * 4 + 1;
            _tris[ i * 6 + 3 ] = i * 4 + 2;
            _tris[ i * 6 + 4 ] = i * 4 + 3;
            _tris[ i * 6 + 5 ] = i * 4 + 0;
        }

        _verts[ payline._string ] = vertices;
    }
}
