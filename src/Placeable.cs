/*
 * Base for objects the player positions and selects. StartPlaceMode turns on placing, after which
 * SetPlace stores a target and Update moves the object there each frame and records
 * onPlacingChanged's answer in isPlacementValid. StopPlaceMode hands that last answer to the
 * subclass hook. The remaining virtuals default to no action, zero prices and empty stats.
 */
using UnityEngine;

public class Placeable : MonoBehaviour{
	public bool isPlacementValid = false;
	public Vector3 placementOffset = new Vector3(0,0,0);
	bool isPlacing = false;
    Vector3 targetPlace;
	public void StartPlaceMode(){
		isPlacing = true;
		this.startPlaceMode();
	}
	protected virtual void startPlaceMode(){
		
	}
	
	public void StopPlaceMode(){
		isPlacing = false;
		this.stopPlaceMode(isPlacementValid);
	}
	
	protected virtual void stopPlaceMode(bool validPlacement){
		
	}
	
	public virtual void Update(){
        if(isPlacing){
			GameCamera cam = Camera.main.GetComponent<GameCamera>();
            // Scales the offset by camera height: with zoom limits of 10 and 30, a camera at 10
            // gives 0.5, at 20 gives 1.0 and at 30 gives 1.5.
            float minToMaxPercent = .5f + ((cam.transform.position.y - cam.minZoomHeight)/(cam.maxZoomHeight-cam.minZoomHeight));
            this.transform.position = targetPlace + placementOffset * minToMaxPercent;
            {
                isPlacementValid = this.onPlacingChanged();
            }
        }
	}
	
	protected virtual bool onPlacingChanged(){
		return true;
	}
	
	public void SetPlace(Vector3 position){
		// Targets set outside place mode are dropped.
		if(!isPlacing)
			return;
        targetPlace = position;
	}
	
	public virtual bool canSelect(){
		if(GameManager.instance.tutorial.gameObject.activeSelf){
			// While the tutorial is active, selection waits until the tutorial reaches
			// WaitingForBatterSelection or a later state.
			if(GameManager.instance.tutorial.state >= Tutorial.State.WaitingForBatterSelection)
				return true;
			else
				return false;
		}else{
			return true;
		}
	}
	
	public virtual void showHelp(){
		
	}
	
	public virtual void select(){
		
	}
	
	public virtual void deselect(){
		
	}
	
	public virtual void upgrade(){
		
	}
	
	public virtual void relieve(){
		
	}
	
	public virtual int getSalePrice(){
		return 0;
	}
	
	public virtual int getCost(){
		return 0;
	}
	
	public virtual int getUpgradeCost(){
		return 0;
	}
	
	public virtual string getStats(){
		return string.Empty;
	}
}
