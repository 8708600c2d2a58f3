/*
 * Defines a fixed-layout record for passing between managed and native code: four pointer-sized
 * fields, then eleven 32-bit integers, laid out in declaration order.
 */
using System;
using System.Runtime.InteropServices;

namespace WebServer
{
	internal struct SURVEY_RESULT
	{
		/// <summary>
		/// SysUInt makes each pointer field as wide as a native pointer, so the offsets differ
		/// between 32-bit and 64-bit processes.
		/// </summary>
		[MarshalAs(UnmanagedType.SysUInt)]
		public IntPtr m_Html;

		[MarshalAs(UnmanagedType.SysUInt)]
		public IntPtr m_Message;

		[MarshalAs(UnmanagedType.SysUInt)]
		public IntPtr m_InterviewerData;

		[MarshalAs(UnmanagedType.SysUInt)]
		public IntPtr m_RecordId;

		/// <summary>
		/// Every field from here on is a 4-byte integer, and reordering any of them would shift the
		/// offsets the native side reads.
		/// </summary>
		[MarshalAs(UnmanagedType.I4)]
		public int m_bAutoRecord;

		[MarshalAs(UnmanagedType.I4)]
		public int m_vNumber;

		[MarshalAs(UnmanagedType.I4)]
		public int m_NumUploadQuestions;

		[MarshalAs(UnmanagedType.I4)]
		public int m_bOk;

		[MarshalAs(UnmanagedType.I4)]
		public int m_bCloseAfter;

		[MarshalAs(UnmanagedType.I4)]
		public int m_currentPage;

		[MarshalAs(UnmanagedType.I4)]
		public int m_numPages;

		[MarshalAs(UnmanagedType.I4)]
		public int m_SubmitIncomplete;

		[MarshalAs(UnmanagedType.I4)]
		public int m_AutoSubmit;

		[MarshalAs(UnmanagedType.I4)]
		public int m_AutoSubmitTimeout;

		[MarshalAs(UnmanagedType.I4)]
		public int m_ResetTimeout;
	}
}
