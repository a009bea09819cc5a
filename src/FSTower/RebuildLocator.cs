/*
 * Pulls a tower block back into place during a rebuild by tying it to a static sensor body with a
 * distance joint. The constructor parks that body at a slot chosen by the instance id.
 * ConnectToBlock moves the body to the point the block supplies and joins the two. UpdateAnimation
 * then shrinks the joint length and the block's angle toward zero, and isStable reports when the
 * block has arrived. DisconnectBlock removes the joint and parks the body again; a locator holds
 * one block at a time, and isUsing gates each of these steps.
 */
using UnityEngine;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Dynamics;

namespace FSTower
{
	public class RebuildLocator
	{
    	private const float  REBUILD_TARGET_LENGTH      = 0;
    	private const float  REBUILD_TARGET_DEGREE      = 0;

		private int 				_id;

		public B2Body				body;
	
    public RebuildLocator(B2Body bBody)
    {
      // Ids come from a shared static counter, so the first locator created after ResetCounter
      // gets 0; the id picks the parked Y position.
      _id = ID_COUNTER++;

      body              = bBody;
      body.BodyType     = BodyType.Static;
 			_ResetPosition();
      body.Angle        = 0;
      // As a sensor, the parked body detects overlaps without pushing blocks around.
      body.body.IsSensor  = true;
 
			connectedBlock      = null;
			// -1 marks that no animation start values have been recorded yet.
			_startJointLength   = -1.0f;
			_startBlockDegree   = -1.0f;
    }
    
    private FarseerPhysics.Dynamics.Joints.DistanceJoint	joint;
    private static int ID_COUNTER = 0;
    public static void ResetCounter(){
      RebuildLocator.ID_COUNTER = 0;
    }
    
    private FSTowerBlock _connectedBlock;
    public FSTowerBlock connectedBlock
    {
    	private set
    	{
    		_connectedBlock = value;
    	}
    	get
    	{
    		return _connectedBlock;
    	}
    }
    
    public float length
    {
    	private set
	    {   
	      if (joint == null)
	      {
	        return ;
	      }
	      joint.Length = value;
	    }
	    get
	    {
	        if (joint == null)
	        {
	            // -1 means there is no joint, which is why ConnectToBlock reads the start length
	            // only after CreateJoint.
	            return -1;
	        }
	        return joint.Length;
	    }
    }
  
	  public float degree
	  {
	    private set
	    {
	      if(_connectedBlock == null){
	        return;
	      }
				_connectedBlock.Degree = value;  
	    }
	    get
	    {
	      if (_connectedBlock == null){
	        return -1;
	      }
	      return _connectedBlock.Degree;
	    }
	   }
  
	  public bool isUsing
	  {
	    get{
	      return joint != null && connectedBlock != null;
	    }
	  }
    
    public void Destroy()
    {
      body = null;
      connectedBlock = null;
    }
    
    public void ResetPosition(){
    
      // A connected locator stays where CreateJoint placed it.
      if(isUsing){
        return;
      }
      _ResetPosition();
    }
    
    private void _ResetPosition(){
    	Vector2 v = body.Position;
    	v.x = 10f;
      v.y = FSTowerSettings.getRebuildBodyDefaultPositionY(_id);
			body.Position = v;
    }
    
    private float _startJointLength;
    private float _startBlockDegree;
    public void UpdateAnimation(float progress = 0)
    {
      if(!isUsing){
        return;
      }
      
      // Progress runs from 0 to 1 and both values ease toward 0, so the joint draws the block onto
      // the locator and turns it back to 0 degrees.
      length 	= GameMaths.EaseOutSine(_startJointLength, REBUILD_TARGET_LENGTH, progress);
      degree 	= GameMaths.EaseOutSine(_startBlockDegree, REBUILD_TARGET_DEGREE, progress);
    }
    
    public bool isStable
    {
      get
      {
        if(!isUsing){
          return true;
        }
  
   			// Reading this property has a side effect: once the block is within 0.1 units,
   			// RebuildStable is called on it, and this repeats on every read while the block stays
   			// connected.
   			if(Vector2.Distance(connectedBlock.Position2D, body.Position) < 0.1f){
    			connectedBlock.RebuildStable();
    			return true;
    		}
    
        return false;

      }  
    }
    
    public bool ConnectToBlock(FSTowerBlock block)
    {
      if(isUsing){
        return false;
      }
      
		// The block must be set before CreateJoint, which reads its body, and the start values
		// must be read after the joint exists, because both getters return -1 without it.
		connectedBlock = block;
                
      CreateJoint(connectedBlock.StartRebuildProccess());
      _startJointLength = length;
      _startBlockDegree = degree;
      
      connectedBlock.isCallWakeUp = true;
      return true;
    }
    
    public void DisconnectBlock()
    {
      if(!isUsing){
        return;
      }
  
      DestroyJoint();
      
      // The body is parked and StopRebuildProcess is called before the block reference is cleared,
      // since that call needs the block.
      _ResetPosition();
      connectedBlock.StopRebuildProcess();
      
      connectedBlock = null;
      _startJointLength = -1.0f;
      _startBlockDegree = -1.0f;
    }
    
  private void CreateJoint(Vector2 targetPosition)
  {
    body.Position = targetPosition;
		joint = Phy.CreateRebuildJoint(body, connectedBlock.body);
		// Keeps the locator and its block from colliding with each other; Frequency sets the
		// joint's spring stiffness.
		joint.CollideConnected = false;
		joint.Frequency = 30.0f;
  }
  
	private void DestroyJoint()
	{
		// The joint is removed from the physics world before the field is cleared, so the world
		// stops simulating it.
		Phy.GetWorld().world.RemoveJoint(joint);
		joint = null;
	}
	}
}
