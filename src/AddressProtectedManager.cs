/*
 * Chooses one of ten AddressProtected layouts at random when the component wakes, and shares it
 * through a static instance. Callers use GetInstance().GetData(). GetInstance returns null before
 * any Awake and again after OnDestroy clears it.
 */
using UnityEngine;

public class AddressProtectedManager : MonoBehaviour
{
	private AddressProtected _protectedData;

	// Singleton
	static private AddressProtectedManager _instance = null;
	static public AddressProtectedManager GetInstance(){
		return _instance;
	}
	void Awake(){
		_instance = this;
		_instance.Init();
	}
	// Singleton

	public void Init(){
		AddressProtected protdata = null;
		// Unity's integer Random.Range leaves out 10, so this yields 0–9 and each value has a
		// case; a roll of 3 builds AddressProtected4.
		int randomValue = Random.Range(0, 10);
		switch(randomValue){
		case 0:
			protdata = new AddressProtected1();
			break;
		case 1:
			protdata = new AddressProtected2();
			break;
		case 2:
			protdata = new AddressProtected3();
			break;
		case 3:
			protdata = new AddressProtected4();
			break;
		case 4:
			protdata = new AddressProtected5();
			break;
		case 5:
			protdata = new AddressProtected6();
			break;
		case 6:
			protdata = new AddressProtected7();
			break;
		case 7:
			protdata = new AddressProtected8();
			break;
		case 8:
			protdata = new AddressProtected9();
			break;
		case 9:
			protdata = new AddressProtected10();
			break;
		}
		// Calling Init again swaps in a new layout object, and values set on the old one are not
		// copied over.
		_protectedData = protdata;
	}

	public AddressProtected GetData(){
		return _protectedData;
	}

	void OnDestroy(){
		if(_instance == this){
			Destroy(_instance);
			_instance = null;
		}
	}
}
