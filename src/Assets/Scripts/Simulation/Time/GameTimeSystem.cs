/*
 * Base for components that register with the GameTime singleton while enabled and unregister when
 * disabled.
 */
using UnityEngine;

public abstract class GameTimeSystem : MonoBehaviour {

    public GameTime gameTime { get; private set; }

    protected virtual void OnEnable() {
        // The lookup runs only until an instance is found; later enables reuse it.
        if ( !this.gameTime ) {
            // Cache game time singleton
            this.gameTime = GameTime.GetInstance();
            if ( !this.gameTime ) {
                Debug.LogWarning( "Could not find GameTime", this );
            }
        } 
        if ( this.gameTime ) {
            this.gameTime.AddSystem( this );
        }
    }

    protected virtual void OnDisable() {
        if ( this.gameTime ) {
            this.gameTime.RemoveSystem( this );
        }
    }
}
