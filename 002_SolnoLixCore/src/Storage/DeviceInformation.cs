using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SolnoLix.Core.Storage
{
	/// <summary>
	/// Describes the name, path and space usage of a storage device.
	/// </summary>
	public sealed class DeviceInformation
	{
		/// <summary>
		/// SetLastError is required for GetHRForLastWin32Error below to report this call's failure.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern
		Boolean GetVolumeInformation(String rootPathName,
			StringBuilder volumeNameBuffer, Int32 volumeNameSize,
			out UInt32 volumeSerialNumber, out UInt32 maximumComponentLength,
			out Int32 fileSystemFlags, StringBuilder fileSystemNameBuffer,
			Int32 fileSystemNameSize);

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name { get; set; }

		/// <summary>
		/// Gets the available space.
		/// </summary>
		/// <value>The available space.</value>
		public Int64 AvailableSpace { get; set; }

		/// <summary>
		/// Gets the used space.
		/// </summary>
		/// <value>The used space.</value>
		public Int64 UsedSpace { get; set; }

		/// <summary>
		/// Gets the total space.
		/// </summary>
		/// <value>The total space.</value>
		public Int64 TotalSpace { get; set; }

		/// <summary>
		/// Gets the path.
		/// </summary>
		/// <value>The path.</value>
		public String Path { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DeviceInformation"/> class.
		/// </summary>
		public DeviceInformation()
		{
		}

		/// <summary>
		/// Gets the devices.
		/// </summary>
		/// <returns></returns>
		public static String[] EnumerateDevices()
		{
			// The returned root names (such as "C:\") can be passed straight to
			// GetDeviceInformation.
			return Directory.GetLogicalDrives();
		}

		/// <summary>
		/// Builds a DeviceInformation for one drive. A name lacking the trailing separator is
		/// accepted and completed; a null name throws at EndsWith.
		/// </summary>
		public static DeviceInformation GetDeviceInformation(String deviceName)
		{
			// GetVolumeInformation expects a root path ending in a backslash, so "C:" becomes
			// "C:\".
			if (!deviceName.EndsWith("\\"))
				deviceName += "\\";

			StringBuilder driveName = new StringBuilder(261);
			StringBuilder fileSystemName = new StringBuilder(261);

			UInt32 serialNumber, maxComponentLength;
			Int32 flags;

			// A failed call is turned into an exception from the last Win32 error instead of
			// returning partial data.
			if (!GetVolumeInformation(deviceName, driveName, driveName.Capacity, out serialNumber, out maxComponentLength, out flags, fileSystemName, fileSystemName.Capacity))
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());

			// UsedSpace is computed from TotalFreeSpace rather than AvailableFreeSpace, since the
			// latter can be reduced by per-user quotas. For example, 100 total and 40 free give 60
			// used.
			var driveInfo = new DriveInfo(deviceName);

			return new DeviceInformation()
			{
				Name = driveName.ToString(),
				AvailableSpace = driveInfo.AvailableFreeSpace,
				TotalSpace = driveInfo.TotalSize,
				UsedSpace = driveInfo.TotalSize - driveInfo.TotalFreeSpace,
				Path = deviceName
			};
		}
	}
}
