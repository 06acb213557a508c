using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ini文件类
/// </summary>
public class Ini
{
    /// <summary>
    /// ini文件路径
    /// </summary>
    private string file;

    /// <summary>
    /// 配置键值对
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> ini =
        new Dictionary<string, Dictionary<string, string>>(
            StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// 构造放方法
    /// </summary>
    /// <param name="file">一个绝对路径的ini文件路径</param>
    public Ini(string file)
    {
        // If the file does not exist nothing is loaded, so even the "" section is absent. The path
        // is kept so Save can still create the file.
        this.file = file;

        //绝对路径
        if (!File.Exists(file)) return;

        Load();
    }

    /// <summary>
    /// 加载ini文件配置信息
    /// </summary>
    public void Load()
    {                                                                                                  // 文本转换为数据结构
        // Calling Load again replaces the "" section and every section found in the file. Sections
        // that exist only in memory stay.
        var txt = File.ReadAllText(file);

        var section = new Dictionary<string, string>(
            StringComparer.InvariantCultureIgnoreCase);
        // Lines before the first [section] header go into this "" section, which Save writes
        // without a header.
        ini[""] = section;//默认配置名为""

        // Splitting on "\n" and then trimming also strips the "\r" of CRLF files. Blank lines
        // survive as whitespace and are kept as comments below.
        var arr = txt.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries)
                        .Select((t, i) => new { text = t.Trim(), idx = i });

        foreach (var e in arr)
        {
            var line = e.text;
            if (line.StartsWith(";") || String.IsNullOrWhiteSpace(line))//注释部分
            {
                // Comments and blank lines are stored under ";" plus the line index, so each key
                // is unique and Save writes them back in place.
                section.Add(";" + e.idx, line);
                continue;
            }

            if (line.StartsWith("[") && line.EndsWith("]"))//匹配到[配置名]
            {
                section = new Dictionary<string, string>(
                StringComparer.InvariantCultureIgnoreCase);
                // A repeated [name] header replaces the earlier section with a new empty one.
                ini[line.Substring(1, line.Length - 2)] = section;
                continue;
            }

            // Key and value are split at the first "=" and are not trimmed: "a = b=c" gives key "a
            // " and value " b=c". A line without "=" becomes a key with an empty value.
            var idx = line.IndexOf("=");
            if (idx == -1)
            {//无等号
                section[line] = "";
                continue;
            }

            //正常部分，键=值
            section[line.Substring(0, idx)] = line.Substring(idx + 1);
        }
    }

    /// <summary>
    /// 获取配置的value值，使用默认配置名称,默认值为""
    /// </summary>
    /// <param name="key">配置项</param>
    public string GetValue(string key)
    {
        return GetValue(key, "", "");
    }

    /// <summary>
    /// 获取配置的value值，默认值为""
    /// </summary>
    /// <param name="key">配置项</param>
    /// <param name="section">配置名称</param>
    public string GetValue(string key, string section)
    {
        return GetValue(key, section, "");
    }

    /// <summary>
    /// 获取配置的value值，指定默认值
    /// </summary>
    /// <param name="key">配置项</param>
    /// <param name="section">配置名称</param>
    /// <param name="default">默认值</param>
    public string GetValue(string key, string section, string @default)
    {
        // A missing section or key returns the default. Loaded sections match names
        // case-insensitively.
        if (!ini.ContainsKey(section)) return @default;

        if (!ini[section].ContainsKey(key)) return @default;

        return ini[section][key];
    }

    /// <summary>
    /// 保存ini文件
    /// </summary>
    public void Save()
    {
        var sb = new StringBuilder();
        foreach (var section in ini)
        {
            //如果没有[配置名]则默认配置并插入[配置名]
            if (!String.IsNullOrEmpty(section.Key))
            {
                // The "" section gets no header line.
                sb.AppendFormat("[{0}]", section.Key);
                sb.AppendLine();
            }

            foreach (var config in section.Value)
            {
                //注释部分
                if (config.Key.StartsWith(";"))
                {
                    sb.Append(config.Value);
                    sb.AppendLine();
                    continue;
                }

                sb.AppendFormat("{0}={1}", config.Key, config.Value);
                sb.AppendLine();
            }

            // Each section ends with one blank line, unless its last entry already produced one.
            if (!endWithCRLF(sb))
                sb.AppendLine();
        }

        File.WriteAllText(file, sb.ToString());
    }

    /// <summary>
    /// 结尾是否已经不<see cref="Environment.NewLine"/>+<see cref="Environment.NewLine"/>
    /// </summary>
    private bool endWithCRLF(StringBuilder sb)
    {
        // Checks whether the text ends with two CRLFs, that is, an empty line. Under four
        // characters only one CRLF is checked.
        if (sb.Length < 4)
            //长度小于4这种情况基本不存在
            return sb.Length >= 2 && sb[sb.Length - 2] == '\r' && sb[sb.Length - 1] == '\n';

        return sb[sb.Length - 4] == '\r' && sb[sb.Length - 3] == '\n' &&
               sb[sb.Length - 2] == '\r' && sb[sb.Length - 1] == '\n';
    }

    /// <summary>
    /// 更改配置项的值,配置名称默认值""
    /// </summary>
    /// <param name="key">配置项</param>
    /// <param name="value">配置值</param>
    public void WriteValue(string key, string value)
    {
        WriteValue(key, "", value);
    }

    /// <summary>
    /// 更改配置项的值
    /// </summary>
    /// <param name="key">配置项</param>
    /// <param name="section">配置名称</param>
    /// <param name="value">配置值</param>
    public void WriteValue(string key, string section, string value)
    {
        Dictionary<string, string> config;
        if (!ini.ContainsKey(section))
        {
            config = new Dictionary<string, string>();
            ini.Add(section, config);
        }
        else
        {
            config = ini[section];
        }

        config[key] = value;
    }

    /// <summary>
    /// 返回一个数组包含该配置名下的配置项
    /// </summary>
    /// <param name="section">配置名称</param>
    /// <returns>配置下配置项组成的数组</returns>
    public string[] GetKeys(string section)
    {
        // The keys include the ";N" entries that hold comments and blank lines.
        if (!ini.ContainsKey(section)) return new string[] { };
        return ini[section].Keys.ToArray();
    }

    /// <summary>
    /// 返回一个数组配置名称
    /// </summary>
    /// <returns>配置文件含有的配置名称组成的数组</returns>
    public string[] GetSections()
    {
        // The headerless "" section is left out.
        return ini.Keys.Where(t => t != "").ToArray();
    }
}
