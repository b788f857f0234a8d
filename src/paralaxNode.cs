using UnityEngine;

/// <summary>
/// Runs in the editor as well as in play mode; both callbacks are currently empty.
/// </summary>
[ExecuteInEditMode]
public class paralaxNode : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
