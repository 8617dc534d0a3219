/*
 * Merges genotype tables: it copies rows from one file to another, writes updated copies of a base
 * table, and can then merge those results with the added file. ApplyUpdates loads the base table
 * into keyed lookups, marks each added row that matches a base key, and writes every base record
 * in load order to the output. SyncFiles runs ApplyUpdates first and then 执行合并, which rewrites the
 * output through a temporary file. The reader, writer, lookups, counters and temp path are
 * instance fields shared by these steps, and ReleaseStreams closes the reader and writer after
 * each public call. Progress and failure messages go to listeners registered through
 * AddProgressListener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using App.Strings;
using App.Utilities;

namespace Analysis
{
    /// <summary>
    /// 合并上下文，用于复制、更新和合并数据表中的记录
    /// </summary>
    public class RecordMerger : IDisposable
    {
        /// <summary>
        /// Reader and writer for the current public operation; ReleaseStreams disposes them and
        /// resets them to null.
        /// </summary>
        private LineReader? reader;
        private RecordWriter? writer;
        /// <summary>
        /// Base records keyed by the loader's keys, case-insensitive; MarkMatchedRow looks rows up
        /// here using BuildKey output.
        /// </summary>
        private Dictionary<string, Record>? baseRecordsByKey;
        /// <summary>
        /// The base records in load order; CompleteUnmatchedRecords writes output in this order.
        /// </summary>
        private List<Record>? baseRecords;
        /// <summary>
        /// Tracks which loader keys were hit by an added row; every key starts as false.
        /// </summary>
        private Dictionary<string, bool>? matchedKeys;
        private bool matchBySymbol;
        /// <summary>
        /// The counters are never reset in the shown code, so repeated calls on one instance keep
        /// adding to processedCount.
        /// </summary>
        private long processedCount;
        private long totalCount;
        /// <summary>
        /// Kept in a field so Dispose can still delete a temp file left behind by a failed merge.
        /// </summary>
        private string? tempPath;
        private bool disposedValue;

        /// <summary>
        /// 进度更新事件（当前进度、总和、状态描述）
        /// </summary>
        private event Action<long, long, string>? OnProgressUpdate;

        /// <summary>
        /// Listeners run synchronously on the calling thread each time a progress message is
        /// raised.
        /// </summary>
        public void AddProgressListener(Action<long, long, string> listener)
        {
            OnProgressUpdate += listener;
        }

        public void RemoveProgressListener(Action<long, long, string> listener)
        {
            OnProgressUpdate -= listener;
        }

        /// <summary>
        /// 将新增表中的记录更新到原始表，并写入输出表
        /// </summary>
        /// <param name="新增表路径">新增表路径</param>
        /// <param name="输出表路径">输出表路径</param>
        /// <param name="原始表路径">原始表路径</param>
        /// <param name="按符号匹配">是否按符号匹配记录</param>
        /// <param name="写入选项">传递给写入器的选项</param>
        /// <param name="输出格式">输出表格式</param>
        public void ApplyUpdates(string 新增表路径, string 输出表路径, string 原始表路径,
                      bool 按符号匹配, bool 写入选项, ImportFormat 输出格式)
        {
            // Rows are counted in processedCount only if their handling does not throw; a throwing
            // row is skipped silently.
            try
            {
                // 验证输入参数
                if (!File.Exists(新增表路径))
                    throw new FileNotFoundException(StringTable.SourceFileNotFound() + 新增表路径);

                if (!File.Exists(原始表路径))
                    throw new FileNotFoundException(StringTable.BaseFileNotFound() + 原始表路径);

                // 初始化标记映射上下文
                LoadBaseRecords(原始表路径, 按符号匹配);

                // The primary label is written raw before the header, and every write method in
                // this class follows the same order.
                reader = new LineReader(新增表路径, RawDataFormat.Autodetect, 按符号匹配);
                writer = new RecordWriter(输出表路径, 输出格式, true, true, 写入选项);
                writer.WriteRaw(Schema.GetPrimaryLabel(输出格式));
                writer.WriteHeader();

                Record? row;
                long labeledCount = 0;

                while ((row = reader.ReadNext()) != null)
                {
                    try
                    {
                        // Added rows with no matching base key are not written here, so the output
                        // contains only base records.
                        if (MarkMatchedRow(row))
                        {
                            labeledCount++;
                        }
                        processedCount++;
                    }
                    catch
                    {
                        // 忽略映射错误
                    }
                }

                // Reports the number of matched rows; the current total is the unchanged
                // totalCount field.
                OnProgressUpdate?.Invoke(processedCount, totalCount, string.Format(Culture.Formatting, StringTable.MatchedCountFormat(), labeledCount));
                // This call has no per-record catch, so an exception from BuildKey or Write here
                // aborts the whole update.
                CompleteUnmatchedRecords(写入选项);

                OnProgressUpdate?.Invoke(processedCount, totalCount, StringTable.UpdateCompleted());
            }
            catch (Exception ex)
            {
                // Listeners get the failure text, and then the exception is rethrown to the
                // caller.
                OnProgressUpdate?.Invoke(processedCount, totalCount, StringTable.OperationFailed() + ex.Message);
                throw;
            }
            finally
            {
                // Closing the writer here also matters to SyncFiles, because the merge step
                // reopens the same output file for reading.
                ReleaseStreams();
            }
        }

        /// <summary>
        /// 执行基础行复制操作（直接复制所有行）
        /// </summary>
        /// <param name="新增表路径">源表路径</param>
        /// <param name="输出表路径">输出表路径</param>
        /// <param name="写入选项">传递给写入器的选项</param>
        /// <param name="输出格式">输出表格式</param>
        public void ImportRecords(string 新增表路径, string 输出表路径, bool 写入选项, ImportFormat 输出格式)
        {
            // Copies the source file unchanged apart from format: every row the reader returns
            // goes to the writer, and rows that fail to write are skipped.
            try
            {
                // 验证输入参数
                if (!File.Exists(新增表路径))
                    throw new FileNotFoundException(StringTable.SourceFileNotFound() + 新增表路径);

                // 初始化文件读写器
                reader = new LineReader(新增表路径, RawDataFormat.Autodetect, true);
                writer = new RecordWriter(输出表路径, 输出格式, true, true, 写入选项);
                writer.WriteRaw(Schema.GetPrimaryLabel(输出格式));
                writer.WriteHeader();

                Record? row;
                while ((row = reader.ReadNext()) != null)
                {
                    try
                    {
                        writer.Write(row);
                        processedCount++;
                    }
                    catch
                    {
                        // 忽略单行错误
                    }
                }

                OnProgressUpdate?.Invoke(processedCount, totalCount, StringTable.ImportCompleted());
            }
            catch (Exception ex)
            {
                OnProgressUpdate?.Invoke(processedCount, totalCount, StringTable.OperationFailed() + ex.Message);
                throw;
            }
            finally
            {
                ReleaseStreams();
            }
        }

        /// <summary>
        /// 先将新增表更新到原始表并写入输出表，再将输出表与新增表合并
        /// </summary>
        /// <param name="新增表路径">新增表路径</param>
        /// <param name="输出表路径">输出表路径</param>
        /// <param name="原始表路径">原始表路径</param>
        /// <param name="按符号匹配">是否按符号匹配记录</param>
        /// <param name="写入选项">传递给写入器的选项</param>
        /// <param name="输出格式">输出表格式</param>
        public void SyncFiles(string 新增表路径, string 输出表路径, string 原始表路径,
                  bool 按符号匹配, bool 写入选项, ImportFormat 输出格式)
        {
            try
            {
                // 验证输入参数
                if (!File.Exists(新增表路径))
                    throw new FileNotFoundException(StringTable.SourceFileNotFound() + 新增表路径);

                if (!File.Exists(原始表路径))
                    throw new FileNotFoundException(StringTable.BaseFileNotFound() + 原始表路径);

                // If ApplyUpdates fails, listeners get its OperationFailed message and then this
                // method's SyncFailed message.
                ApplyUpdates(新增表路径, 输出表路径, 原始表路径, 按符号匹配, 写入选项, 输出格式);

                // 合并逻辑
                执行合并(新增表路径, 输出表路径, !按符号匹配, 写入选项, 输出格式);
            }
            catch (Exception ex)
            {
                OnProgressUpdate?.Invoke(processedCount, totalCount, StringTable.SyncFailed() + ex.Message);
                throw;
            }
            finally
            {
                ReleaseStreams();
            }
        }

        private void LoadBaseRecords(string 原始表路径, bool 按符号匹配)
        {
            matchBySymbol = 按符号匹配;
            // Both lookups ignore case, but BuildKey also uppercases its keys, so any key it
            // builds will match regardless of case.
            baseRecordsByKey = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);
            baseRecords = new List<Record>();
            matchedKeys = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            Loader loader = new Loader();
            // Keys come from the loader, not from BuildKey, and a duplicate loader key would
            // replace the earlier entry in both dictionaries.
            var data = loader.Load(原始表路径, RawDataFormat.Autodetect, 按符号匹配, null);

            foreach (KeyValuePair<string, Record> kvp in data.Entries)
            {
                string key = kvp.Key;
                Record record = kvp.Value;
                baseRecordsByKey[key] = record;
                baseRecords.Add(record);
                matchedKeys[key] = false;
            }
        }

        private bool MarkMatchedRow(Record row)
        {
            string key = BuildKey(row, matchBySymbol);
            if (baseRecordsByKey!.ContainsKey(key))
            {
                Record target = baseRecordsByKey[key];
                // A blank or whitespace genotype in the added row is stored as NameRules.NoCall,
                // not left empty.
                if (!string.IsNullOrWhiteSpace(row.Genotype))
                {
                    target.Genotype = row.Genotype;
                }
                else
                {
                    target.Genotype = NameRules.NoCall;
                }
                matchedKeys![key] = true;
                return true;
            }
            return false;
        }

        private void CompleteUnmatchedRecords(bool 写入选项)
        {
            foreach (Record record in baseRecords!)
            {
                string key = BuildKey(record, matchBySymbol);
                // The ContainsKey test covers base records whose built key differs from their
                // loader key; such records count as unmatched.
                if (!matchedKeys!.ContainsKey(key) || !matchedKeys[key])
                {
                    // Unmatched records keep any genotype they already have; only blank ones
                    // become NoCall.
                    if (string.IsNullOrWhiteSpace(record.Genotype))
                    {
                        record.Genotype = NameRules.NoCall;
                    }
                }
                writer!.Write(record);
            }
        }

        private void 执行合并(string 新增表路径, string 输出表路径,
                          bool 按符号匹配, bool 写入选项, ImportFormat 输出格式)
        {
            // The temp file sits next to the output file, so File.Replace can swap it in after the
            // readers and writer have closed.
            tempPath = 输出表路径 + StringTable.TempFileSuffix();

            try
            {
                // The output reader gets !按符号匹配, which is the flag ApplyUpdates originally
                // received, while the added reader gets the merge flag.
                using (var current = new LineReader(输出表路径, RawDataFormat.Autodetect, !按符号匹配))
                using (var added = new LineReader(新增表路径, RawDataFormat.Autodetect, 按符号匹配))
                using (var mergeWriter = new RecordWriter(tempPath, 输出格式, true, true, 写入选项))
                {
                    mergeWriter.WriteRaw(Schema.GetPrimaryLabel(输出格式));
                    mergeWriter.WriteHeader();

                    // 将输出表数据存入字典
                    var currentDict = new Dictionary<string, Record>();
                    Record? currentRow;
                    while ((currentRow = current.ReadNext()) != null)
                    {
                        try
                        {
                            string key = BuildKey(currentRow, 按符号匹配);
                            currentDict[key] = currentRow;
                        }
                        catch
                        {
                            // 忽略映射错误
                        }
                    }

                    // 处理新增表中的记录
                    Record? addRow;
                    while ((addRow = added.ReadNext()) != null)
                    {
                        try
                        {
                            string key = BuildKey(addRow, 按符号匹配);

                            // 如果输出表中已存在该记录，保留输出表的记录
                            if (currentDict.ContainsKey(key))
                            {
                                // Removing the key means a later added row with the same key is
                                // written from the added file, so that key can appear twice.
                                mergeWriter.Write(currentDict[key]);

                                // 从字典中移除已处理的条目
                                currentDict.Remove(key);
                            }
                            else
                            {
                                // 新增表中的新记录，直接添加
                                mergeWriter.Write(addRow);
                            }
                        }
                        catch
                        {
                            // 忽略单行错误
                        }
                    }

                    // 添加输出表中剩余的记录（新增表中没有匹配的记录）
                    foreach (var remainingRow in currentDict.Values)
                    {
                        try
                        {
                            mergeWriter.Write(remainingRow);
                        }
                        catch
                        {
                            // 忽略单行错误
                        }
                    }
                }

                // 替换输出文件
                if (File.Exists(tempPath))
                {
                    // Runs after the using block, so every stream on both files is closed; a null
                    // backup path means no backup copy is kept.
                    File.Replace(tempPath, 输出表路径, null);
                }
            }
            catch (Exception ex)
            {
                // Unlike the public methods, this message reports a fixed 0 of 100 instead of the
                // counters.
                OnProgressUpdate?.Invoke(0, 100, StringTable.MergeFailed() + ex.Message);
                throw;
            }
            finally
            {
                // After a successful Replace the temp file is gone; this removes it only when the
                // merge failed partway.
                if (File.Exists(tempPath))
                {
                    try { File.Delete(tempPath); } catch { }
                }
            }
        }

        private string BuildKey(Record row, bool 按符号匹配)
        {
            if (按符号匹配)
            {
                // ToUpper uses the current culture, and a null Rsid throws, which the per-row
                // catches turn into a skipped row.
                return row.Rsid.ToUpper();
            }
            else
            {
                // A row with Chromosome "x" and Position 100 gives "X", then the separator from
                // the string table, then "100".
                return (row.Chromosome + StringTable.GetString352() + row.Position).ToUpper();
            }
        }

        /// <summary>
        /// Dispose errors are swallowed, and each field is set to null in finally, so calling this
        /// twice or after a failed dispose is harmless.
        /// </summary>
        private void ReleaseStreams()
        {
            try
            {
                reader?.Dispose();
            }
            catch { }
            finally
            {
                reader = null;
            }

            try
            {
                writer?.Dispose();
            }
            catch { }
            finally
            {
                writer = null;
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Only the first call does any work; later calls return without touching streams or files.
        /// </summary>
        public void Dispose()
        {
            if (!disposedValue)
            {
                ReleaseStreams();

                // 清理临时文件
                if (!string.IsNullOrEmpty(tempPath) && File.Exists(tempPath))
                {
                    try { File.Delete(tempPath); } catch { }
                }

                disposedValue = true;
            }
        }

        #endregion
    }
}
