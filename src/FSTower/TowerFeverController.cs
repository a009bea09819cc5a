/*
 * Tracks fever mode as static state: whether fever is active, and how many fevers have ended in
 * the current wave, both kept in intProtected values. StartFeverEffect raises gravity and starts
 * the controller's fever visuals and drop handling. EndFeverEffect undoes these and counts the
 * fever, and NextWave clears the count. Because hasFever is always true, canFever allows one fever
 * per wave. MergeAdjustment rewrites a merge enhancer according to the fever mode.
 */
using UnityEngine;

using AntiCheatTools.ProtectedTypes;

namespace FSTower
{
public class TowerFeverController
{
	public TowerFeverController(){}
    static intProtected _waveFeverCount = 0;
    
    public static int waveFeverCount
    {
        set { _waveFeverCount = value; }
        get { return _waveFeverCount; }
    }
    
    static intProtected m_isFevering = 0;
    static bool _isFevering
    {
        // The flag is stored as 1 or 0 inside a protected int.
        set { m_isFevering = value == true ? 1 : 0; }
        get { return m_isFevering != 0; }
    }

    public static void OnPreload()
    {
    	// Touches every accessor and calls the three effect methods in preload mode, where they
    	// return before doing any work, so these paths run once ahead of gameplay.
    	bool b; int i;
    	
    	waveFeverCount = 0;
    	i = waveFeverCount;
    	
    	_isFevering = false;
    	b = _isFevering;
    	
    	b = canFever;
    	b = hasFever;
    	i = FeverMode;
    	i = FeverBuffType;
    	b = isFever;
    	
    	TowerFeverController.StartFeverEffect(true);
    	TowerFeverController.EndFeverEffect(true);
    	TowerFeverController.MergeAdjustment(null, true);
    }
    
    public static bool canFever
    {
        get
        {
            // Example: at wave start the count is 0 and fever may start; after EndFeverEffect the
            // count is 1, and fever stays blocked until NextWave.
            return hasFever && waveFeverCount == 0;
        }
    }
    
    public static bool hasFever
    {
        get
        {
            return true;
        }
    }
    
    public static int FeverMode
    {
        get
        {
            return 1;
        }
    }
    
    public static bool isFever
    {
        get { return _isFevering; }
    }
    
    public static int FeverBuffType
    {
        // Returns the number of fevers that have ended in this wave.
        get { return _waveFeverCount; }
    }

    public static void NextWave()
    {
        waveFeverCount = 0;
    }

    public static void StartFeverEffect(bool isPreload = false)
    {
    	if(isPreload){
    		return;
    	}
    	
        if (!canFever)
            return;

        _isFevering = true;

        FSTowerController ctrl = BaseSingleton<FSTowerController>.GetInstance();
        // FeverMode is fixed at 1; both modes add the same 1.4 gravity ratio under the key
        // "Fever", which EndFeverEffect removes.
        switch (FeverMode)
        {
            case 1:
                ctrl.AddGravityRatio("Fever", 1.4f);
                break;
            case 2:
                ctrl.AddGravityRatio("Fever", 1.4f);
                break;
        }
        
        ctrl.visual.StartFever();
        ctrl.blockDropHandler.OpenFever();
    }

    public static void EndFeverEffect(bool isPreload = false)
    {
    	if(isPreload){
    		return;
    	}
    	
        if (!hasFever)
            return;

        _isFevering = false;

        FSTowerController ctrl = BaseSingleton<FSTowerController>.GetInstance();
        ctrl.RemoveGravityRatio("Fever");
        ctrl.visual.EndFever();
        // This count is what makes canFever false for the rest of the wave.
        waveFeverCount++;
    }
    
    public static MergeEnhancer MergeAdjustment(MergeEnhancer enhancer, bool isPreload = false)
    {
    	if(isPreload){
    		return null;
    	}
    	
        if (!hasFever)
            return enhancer;
        
        // The enhancer is reset first, so only the fever setting remains; mode 1 sets MergeLevel
        // to 2.
        enhancer.ResetToDefault();
        switch (FeverMode)
        {
            case 1:
                enhancer.MergeLevel = 2;
                break;
            case 2:
                enhancer.MergeCount = 2;
                break;
        }
        
        return enhancer;
    }
    
}
}
