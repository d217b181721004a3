/*
 * Helpers for ranges of Dranolin.Log.Log pointers that count each element as 4 bytes, so a byte
 * distance shifted right by 2 gives the element count. None of the tag parameters is ever read;
 * they exist only so that each call binds to one particular overload. The two scalar move methods
 * copy the whole block with a single memmove_s call. CopyRangeChecked passes its range to
 * Module1.ewh, and FillRange writes one value repeatedly.
 */
using System.Runtime.CompilerServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Ignores its argument and returns a default tag value.
	/// </summary>
	internal unsafe static std._Undefined_move_tag CreateMoveTag(Dranolin.Log.Log*** __formal)
	{
		return default(std._Undefined_move_tag);
	}

	internal unsafe static Dranolin.Log.Log** CopyRangeChecked(Dranolin.Log.Log** _First, Dranolin.Log.Log** _Last, Dranolin.Log.Log** _Dest, std.SwapOperand* _Al, std._Undefined_move_tag __formal, std._Range_checked_iterator_tag __formal2)
	{
		return Module1.ewh(_First, _Last, _Dest, _Al);
	}

	/// <summary>
	/// Treats _Dest as the end of the destination. For example, a 12-byte source span gives num 3,
	/// so the copy starts 12 bytes before _Dest and that start is returned. An empty range skips
	/// the copy and returns _Dest.
	/// </summary>
	internal unsafe static Dranolin.Log.Log** MoveBackwardScalar(Dranolin.Log.Log** _First, Dranolin.Log.Log** _Last, Dranolin.Log.Log** _Dest, std.random_access_iterator_tag __formal, std._Scalar_ptr_iterator_tag __formal2, std._Range_checked_iterator_tag __formal3)
	{
		int num = (int)(((byte*)_Last - (byte*)_First) >> 2);
		Dranolin.Log.Log** ptr = (Dranolin.Log.Log**)((byte*)_Dest - num * 4);
		if (num > 0)
		{
			Module1.memmove_s((void*)ptr, (uint)(num * 4), (void*)_First, (uint)(num * 4));
		}
		return ptr;
	}

	/// <summary>
	/// Treats _Dest as the start of the destination and returns one past the last written slot. For
	/// example, an 8-byte span gives num 2 and returns _Dest plus 8, while an empty range returns
	/// _Dest unchanged.
	/// </summary>
	internal unsafe static Dranolin.Log.Log** MoveForwardScalar(Dranolin.Log.Log** _First, Dranolin.Log.Log** _Last, Dranolin.Log.Log** _Dest, std.SwapOperand* __formal, std._Scalar_ptr_iterator_tag __formal2, std._Range_checked_iterator_tag __formal3)
	{
		uint num = (uint)(((byte*)_Last - (byte*)_First) >> 2);
		Dranolin.Log.Log** ptr = (Dranolin.Log.Log**)((byte*)_Dest + num * 4);
		if (num > 0U)
		{
			Module1.memmove_s((void*)_Dest, num * 4, (void*)_First, num * 4);
		}
		return ptr;
	}

	internal unsafe static std.random_access_iterator_tag* PassIteratorTag(std.random_access_iterator_tag* _Cat, Dranolin.Log.Log*** __formal)
	{
		return _Cat;
	}

	/// <summary>
	/// Rereads the value at _Val on each pass and stores it into _Count consecutive slots starting
	/// at _First; a count of zero writes nothing.
	/// </summary>
	internal unsafe static void FillRange(Dranolin.Log.Log** _First, uint _Count, Dranolin.Log.Log** _Val, std._Range_checked_iterator_tag __formal)
	{
		while (_Count > 0U)
		{
			_Count -= 1U;
			*_First = *_Val;
			_First += 1;
		}
	}
}
