[assembly: System.Reflection.AssemblyVersion(Autodesk.InventorBuilder.VersionInfo.AssemblyVersion)]
