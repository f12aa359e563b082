using System;
using UnityEngine;

[Serializable]
public class Version {
	/* Versioning:
	 *		0.0.0.0
	 *		|a|b|c|d|
	 *		Where:
	 *		- a.b.c.d = Major.Minor.Betas Released.Build
	 *		- Major is for total changes, meaning API changes or game system changes. E.g. 1.0.0.0 to 2.0.0.0 would mean completely changed movement system
	 *		- Minor is for partial changes, meaning content update. E.g. 3.0.0.0 to 3.1.0.0 would mean adding more levels for everyone
	 *		- Betas Released is when the version gets released to the public from beta. E.g. people are using version 0.0.0.1, 0.1.0.0 contains tons of new features, users should update. So the A value is increased.
	 * 		- Build is for updates with just some fixes, and the necessary updates done due to bugfixes on the major and minor values. E.g. 0.0.1.0 to 0.0.2.0 would mean just bugfixes
	 * While d increases, c should remain the same.
	 * When there is a new beta version, c should be 0 again.
	 * When there is a new major version, c should be 0 again.
	 * When there is a new minor version, c should be 0 again.
	 */
	public int num1; //Major
				//If this changes, restart all other numbers for the following num2 and num3
	public int num2; //Minor
	public int num3; //Betas Released
				//If num1 or num2 change, total restart. If num3 changes, restart num4. num4 (build) is only restarted with total restarts
	public int num4; //Build


	/// <summary>
	/// Number as 0.0.0 or 0.0.0 [ build 0 ]
	/// </summary>
	public string formattedNumber(float size = 75, bool isPublic = true) {
		// Always emits the size tag, even when it is empty; the build goes inside it only when
		// isPublic is false.
		return num1.ToString()+"."+num2.ToString()+"."+num3.ToString()+"<size="+size.ToString()+"%>"+(!isPublic ? " [ build "+num4.ToString()+" ]" : "")+"</size>";
	}

	public string niceNumber(bool isPublic = true) {
		return num1.ToString()+"."+num2.ToString()+"."+num3.ToString()+(!isPublic && num4 != 0 ? " [ build "+num4.ToString()+" ]" : "");
	}

	public string Number {
		get {
			return num1.ToString()+"."+num2.ToString()+"."+num3.ToString()+(num4 != 0 ? "."+num4.ToString() : "");
		}
	}

	public string fullNumber {
		get {
			return num1.ToString()+"."+
						num2.ToString()+"."+
						num3.ToString()+"."+
						num4.ToString();
		}
	}

	public string shortNumber {
		get {
			return number.ToString();
		}
	}

	public int number {
		get {
			return int.Parse(fullNumber.Replace(".",""));
		}
	}

	#region Constructors with numbers
	public Version(int _num1, int _num2, int _num3, int _num4 = 0) {
		num1 = _num1;
		num2 = _num2;
		num3 = _num3;
		num4 = _num4;
	}
	/// <summary>
	/// Reads decimal digits from the left: 12 gives 0.1.2, 123 gives 1.2.3 and 1234 gives 1.2.3.4.
	/// The build stays 0 unless four digits are given. Outside [-9999,9999] it only logs and leaves
	/// 0.0.0.0.
	/// </summary>
	public Version(int num) {
		if(num >= -99 && num <= 99) {
			num1 = 0;
			num2 = num/10;
			num3 = num%10;
		} else if(num >= -999 && num <= 999) {
			num1 = num/100;
			num2 = (num-100*num1)/10;
			num3 = num-100*num1-10*num2;
		} else if(num >= -9999 && num <= 9999) {
			num1 = num/1000;
			num2 = (num-1000*num1)/100;
			num3 = (num-1000*num1-100*num2)/10;
			num4 = (num-1000*num1-100*num2-10*num3);
		} else {
			Debug.Log("Creating version information: Input is out of boundaries: "+num.ToString()+" - [-9999,9999]");
		}
	}
	#endregion

	#region Constructors with strings
	/// <summary>
	/// Create a version instance with a full number.
	/// </summary>
	/// <param name="fullNo">Full Number. E.g. 0.0.0.0</param>
	public static Version CreateFromFullNumber(string fullNo) {
		if(string.IsNullOrEmpty(fullNo))
			return CreateFromNumbers(-1,0,0,0);

		string[] numbers = fullNo.Split('.');
		// A part that is not an integer becomes -1 when it is the major and 0 otherwise. For
		// example, "1.2.x" gives 1.2.0.0.
		for(int i=0; i<numbers.Length; i++) {
			if(!int.TryParse(numbers[i], out _)) {
				numbers[i] = (i == 0 ? "-1" : "0");
			}
		}
		if(numbers.Length == 1)
			return CreateFromNumbers(int.Parse(numbers[0]),0,0,0);
		if(numbers.Length == 2)
			return CreateFromNumbers(int.Parse(numbers[0]),int.Parse(numbers[1]),0,0);
		if(numbers.Length == 3)
			return CreateFromNumbers(int.Parse(numbers[0]),int.Parse(numbers[1]),int.Parse(numbers[2]),0);
		if(numbers.Length == 4)
			return CreateFromNumbers(int.Parse(numbers[0]),int.Parse(numbers[1]),int.Parse(numbers[2]),int.Parse(numbers[3]));

		if(!string.IsNullOrEmpty(fullNo))
			Debug.Log("Unknown format for version information creation: "+string.Join(",",numbers));
		// Input with more than four parts is not understood and also yields an unavailable
		// version.
		return CreateFromNumbers(-1,0,0,0);
	}

	/// <summary>
	/// Create a version instance with a short number.
	/// </summary>
	/// <param name="shortNo">Short Number. E.g. 0010</param>
	public static Version CreateFromShortNumber(string shortNo) {
		if(string.IsNullOrEmpty(shortNo))
			return CreateFromNumbers(0,0,0,0);
		return CreateFromNumber(int.Parse(shortNo));
	}

	/// <summary>
	/// Uses the same digit split as the int constructor; out-of-range input logs and gives 0.0.0.0.
	/// </summary>
	public static Version CreateFromNumber(int no) {
		int no1 = 0, no2 = 0, no3 = 0, no4 = 0;
		if(no >= -99 && no <= 99) {
			no1 = 0;
			no2 = no/10;
			no3 = no-10*no2;
		} else if(no >= -999 && no <= 999) {
			no1 = no/100;
			no2 = (no-100*no1)/10;
			no3 = no-100*no1-10*no2;
		} else if(no >= -9999 && no <= 9999) {
			no1 = no/1000;
			no2 = (no-1000*no1)/100;
			no3 = (no-1000*no1-100*no2)/10;
			no4 = (no-1000*no1-100*no2-10*no3);
		} else {
			Debug.Log("Creating version information: Input is out of boundaries: "+no.ToString()+" - [-9999,9999]");
		}
		return CreateFromNumbers(no1,no2,no3,no4);
	}
	#endregion

	public static Version CreateFromNumbers(int no1, int no2, int no3, int no4 = 0) {
		return new Version(no1,no2,no3,no4);
	}

	[System.ComponentModel.ImmutableObject(true)]
	public static readonly Version Unavailable = new Version(-1,0,0,0);


	/// <summary>
	/// Mixes all four parts to match ==, which also compares the build; unchecked lets the
	/// multiplication wrap.
	/// </summary>
	public override int GetHashCode() {
		unchecked {
			int hash = 17;
			hash = hash * 23 + num1.GetHashCode();
			hash = hash * 23 + num2.GetHashCode();
			hash = hash * 23 + num3.GetHashCode();
			hash = hash * 23 + num4.GetHashCode();
			return hash;
		}
	}

	public override bool Equals(object other) {
		if(other == null) return false;
		return (other is Version ? this == (Version)other : false);
	}

	/// <summary>
	/// Ignores the build number.
	/// </summary>
	public bool IsSameVersion(Version other) {
		if(num1 == other.num1 && num2 == other.num2 && num3 == other.num3) return true;
		return false;
	}
	public bool IsSameVersionDifferentBuild(Version other) {
		if(IsSameVersion(other) && num4 != other.num4) return true;
		return false;
	}

	public static bool IsUnavailable(Version v) { return v == Unavailable; }

	public static bool operator ==(Version a, Version b) {
		// Casting to object keeps these null checks from calling this operator again.
		if((object)a == null && (object)b == null) return true;
		if((object)a == null && ((object)b != null)) return false;
		if((object)a != null && ((object)b == null)) return false;
		return (a.IsSameVersion(b) && a.num4 == b.num4);
	}
	public static bool operator !=(Version a, Version b) { return !(a==b); }

	/// <summary>
	/// Compares major first, then minor, betas and build, each only when all earlier parts are
	/// equal.
	/// </summary>
	public static bool operator <(Version a, Version b) {
		bool ans = false;
		if(a.num1 < b.num1)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 < b.num2)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 == b.num2 && a.num3 < b.num3)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 == b.num2 && a.num3 == b.num3 && a.num4 < b.num4)
			ans = true;
		return ans;
	}
	public static bool operator <=(Version a, Version b) { return a < b || a == b; }
	public static bool operator >(Version a, Version b) {
		bool ans = false;
		if(a.num1 > b.num1)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 > b.num2)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 == b.num2 && a.num3 > b.num3)
			ans = true;
		else if(a.num1 == b.num1 && a.num2 == b.num2 && a.num3 == b.num3 && a.num4 > b.num4)
			ans = true;
		return ans;
	}
	public static bool operator >=(Version a, Version b) { return a > b || a == b; }

	public static Version operator +(Version a, Version b) { return new Version(a.num1+b.num1,a.num2+b.num2,a.num3+b.num3,a.num4+b.num4); }
	public static Version operator -(Version a, Version b) { return new Version(a.num1-b.num1,a.num2-b.num2,a.num3-b.num3,a.num4-b.num4); }

	public override string ToString() {
		return "Version: "+fullNumber;
	}
}
