/*
 * Serves bound options through IOptionsMonitor and saves edits by rewriting one section of a JSON
 * settings file, then reloading configuration so monitored values follow. Reads go straight to the
 * monitor, and Update is the only member that touches disk. Update needs the file name to resolve
 * to a physical path under the host's content root.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace BravaTia.ExtPlatformService.Common.Configuration;

public interface IWritableOptions<out T> : IOptions<T> where T : class, new()
{
	void Update(Action<T> applyChanges);
}

public class WritableOptions<T> : IWritableOptions<T> where T : class, new()
{
	private readonly IHostEnvironment _environment;
	private readonly IOptionsMonitor<T> _options;
	private IConfigurationRoot _configuration;
	private readonly string _section;
	private readonly string _file;

	public WritableOptions(IHostEnvironment environment, IOptionsMonitor<T> options, IConfigurationRoot configuration, string section, string file)
	{
		_environment = environment;
		_options = options;
		_configuration = configuration;
		_section = section;
		_file = file;
	}

	public T Value => _options.CurrentValue;
	public T Get(string name) => _options.Get(name);

	public void Update(Action<T> applyChanges)
	{
		var fileProvider = _environment.ContentRootFileProvider;
		var fileInfo = fileProvider.GetFileInfo(_file);
		var physicalPath = fileInfo.PhysicalPath;

		var jObject = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(physicalPath));
		// When the file lacks the section, editing starts from the currently bound value, or from
		// a new T if that is null. Otherwise it starts from the section as stored on disk, so
		// values set only by other configuration sources are not written back.
		var sectionObject = !jObject.TryGetValue(_section, out var section) 
			? Value ?? new T() 
			: JsonConvert.DeserializeObject<T>(section.ToString());

		applyChanges(sectionObject);

		// T's properties are merged into the section, so keys that T does not model (another
		// options class may read the same section) are kept.
		var updated = JObject.Parse(JsonConvert.SerializeObject(sectionObject));
		if (jObject[_section] is JObject existing)
			existing.Merge(updated, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace, MergeNullValueHandling = MergeNullValueHandling.Merge });
		else
			jObject[_section] = updated;
		File.WriteAllText(physicalPath, JsonConvert.SerializeObject(jObject, Formatting.Indented));

		// Reload makes the configuration providers read the rewritten file again, so Value and Get
		// return the written values.
		_configuration.Reload();
	}
}
